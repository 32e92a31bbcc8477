namespace WPF.PL.WPFMain.Windows.Main.Graphing.C1Graphing
{
    using System.Collections.Generic;

    /// <summary>
    /// A parameter name with its unit, as the grid's column list builds them; two are equal when
    /// both parts are, so Distinct keeps one column per parameter and unit.
    /// </summary>
    public class NameUnitPair<TName, TUnit>
    {
        public NameUnitPair(TName parameterName, TUnit unit)
        {
            ParameterName = parameterName;
            Unit = unit;
        }

        public TName ParameterName { get; private set; }

        public TUnit Unit { get; private set; }

        public override bool Equals(object obj)
        {
            NameUnitPair<TName, TUnit> other = obj as NameUnitPair<TName, TUnit>;
            return other != null
                && EqualityComparer<TName>.Default.Equals(ParameterName, other.ParameterName)
                && EqualityComparer<TUnit>.Default.Equals(Unit, other.Unit);
        }

        public override int GetHashCode()
        {
            int hash = ParameterName == null ? 0 : ParameterName.GetHashCode();
            return hash * 31 + (Unit == null ? 0 : Unit.GetHashCode());
        }
    }
}
