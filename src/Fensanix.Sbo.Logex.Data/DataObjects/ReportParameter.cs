namespace Fensanix.Sbo.Logex.Data.DataObjects
{
    /// <summary>
    /// A named value handed to a report.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
