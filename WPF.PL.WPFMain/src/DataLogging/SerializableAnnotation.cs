/*
 * Wraps a chart Annotation so it can pass through .NET runtime serialization. GetObjectData stores
 * the concrete annotation type, then each public property whose type carries [Serializable], and
 * stores other enum-typed properties as their names. The protected constructor reads that type
 * back, creates a new instance and restores the same properties, so properties of any other type
 * keep the new instance's defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms.DataVisualization.Charting;

namespace WPF.PL.WPFMain.Windows.Main.DataLogging
{
    [Serializable()]
    public class SerializableAnnotation : ISerializable
    {
        private Annotation mAnnotation;

        public SerializableAnnotation() : base() { }

        public SerializableAnnotation(Annotation anno)
        {
            mAnnotation = anno;
        }

        protected SerializableAnnotation(SerializationInfo info, StreamingContext context)
        {
            System.Type annotationTypeValue = (System.Type)info.GetValue("Annotation_Type", typeof(Type));
            // The stored type is created with Activator below, so it must be a concrete Annotation
            // subtype.
            if (annotationTypeValue == null
                || !typeof(Annotation).IsAssignableFrom(annotationTypeValue)
                || annotationTypeValue.IsAbstract)
            {
                throw new SerializationException("Annotation_Type is not a chart annotation type.");
            }

            System.Reflection.PropertyInfo[] props = annotationTypeValue.GetProperties();
            mAnnotation = (Annotation)Activator.CreateInstance(annotationTypeValue);
            foreach (System.Reflection.PropertyInfo prop in props)
            {
                if (System.Attribute.GetCustomAttribute(prop.PropertyType, typeof(System.SerializableAttribute)) != null)
                {
                    try
                    {
                        // A property with no stored entry, or one that can't be set, throws here
                        // and is skipped, keeping the default.
                        prop.SetValue(mAnnotation, info.GetValue(prop.Name, prop.PropertyType), null);  // Type is serializable
                    }
                    catch (Exception ex) { }  // object not available, skip.
                }
                else if (prop.PropertyType.BaseType == typeof(System.Enum))
                {
                    // Reads back the name written by GetObjectData and parses it into the
                    // property's enum type.
                    object val = (System.Enum.Parse(prop.PropertyType, (string)info.GetValue(prop.Name, typeof(string))));
                    prop.SetValue(mAnnotation, val, null);
                }
            }
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Type annoType = mAnnotation.GetType();
            info.AddValue("Annotation_Type", annoType);
            System.Reflection.PropertyInfo[] props = annoType.GetProperties();
            foreach (System.Reflection.PropertyInfo prop in props)
            {
                object val = prop.GetValue(mAnnotation, null);
                // Uses the same test as the constructor, so both sides agree on which property
                // names are stored.
                if (System.Attribute.GetCustomAttribute(prop.PropertyType, typeof(System.SerializableAttribute)) != null)
                {
                    try
                    {
                        info.AddValue(prop.Name, val);
                    }
                    catch (Exception ex) { }  // prevent errors for non-serializable annotation properties
                }
                else if (prop.PropertyType.BaseType == typeof(System.Enum))
                {
                    // An enum value is stored as its member name, which Enum.Parse turns back into
                    // the value when read.
                    string valStr = val.ToString();
                    info.AddValue(prop.Name, valStr);
                }
            }
        }

        #endregion

        /// <summary>
        /// Hands back the wrapped instance itself, so a deserialized wrapper can be used directly
        /// as an Annotation.
        /// </summary>
        public static implicit operator Annotation(SerializableAnnotation sa)
        {
            return (sa.mAnnotation);
        }
    }
}
