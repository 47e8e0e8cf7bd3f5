// Stand-in of GenomeStudio's report SDK: the base class of a gene-expression report plug-in.
namespace Illumina.GenomeStudio.Reports
{
    public abstract class ReportPluginGX
    {
        public abstract void GenerateReport(IReportInformationGX reportData);

        public abstract object ReportProperties { get; set; }

        public abstract string Name { get; }

        public virtual string Author
        {
            get { return string.Empty; }
        }

        public virtual string Company
        {
            get { return string.Empty; }
        }

        public virtual string Version
        {
            get { return string.Empty; }
        }

        public virtual string CreateDate
        {
            get { return string.Empty; }
        }
    }
}
