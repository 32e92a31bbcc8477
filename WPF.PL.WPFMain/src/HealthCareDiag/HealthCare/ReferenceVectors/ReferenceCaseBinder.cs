namespace WPF.PL.WPFMain.Windows.Main.HealthCareDiag.HealthCare.ReferenceVectors
{
    using System;
    using System.Collections.Generic;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using HealthCareDataModel;

    /// <summary>
    /// Binds the types of a reference case file for the binary formatter, admitting only what
    /// ReferenceCaseManager.ExportReferenceCase writes: the set count, the model's entities with the
    /// Entity Framework key and relationship objects they carry, and the lists, sets and comparers of
    /// those. Any other type in the file throws, so the import stops before the object is made.
    /// </summary>
    public class ReferenceCaseBinder : SerializationBinder
    {
        private static readonly Type[] CollectionTypes = { typeof(List<>), typeof(HashSet<>), EqualityComparer<object>.Default.GetType().GetGenericTypeDefinition() };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsAdmitted(type))
            {
                throw new SerializationException(string.Format("{0} is not a type of a reference case file", type.FullName));
            }
            return type;
        }

        private static bool IsAdmitted(Type type)
        {
            if (type.IsArray)
            {
                return IsAdmitted(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsAdmitted))
            {
                return false;
            }
            return type.IsPrimitive
                || type.Assembly == typeof(ReferenceCase).Assembly
                || type.Assembly == typeof(EntityObject).Assembly
                || (type.IsGenericType && CollectionTypes.Contains(type.GetGenericTypeDefinition()));
        }
    }
}
