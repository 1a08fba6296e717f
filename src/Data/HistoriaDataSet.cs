using System.Data;

namespace Historia.Data
{
    /// <summary>
    /// The project's DataSet, built from the schema HistoriaDataSet.xsd embedded in the assembly:
    /// tables, keys, auto-increments, defaults and relations all come from there.
    /// </summary>
    public class HistoriaDataSet : DataSet
    {
        public HistoriaDataSet()
        {
            using (var schema = typeof(HistoriaDataSet).Assembly.GetManifestResourceStream("Historia.Data.HistoriaDataSet.xsd"))
            {
                ReadXmlSchema(schema);
            }
        }
    }
}
