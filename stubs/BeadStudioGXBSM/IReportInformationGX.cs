// Stand-in of GenomeStudio's report SDK: what the host hands a report plug-in.
namespace Illumina.GenomeStudio.Reports
{
    public interface IReportInformationGX
    {
        string Filename { get; }
        string ProjectName { get; }
        string AnalysisName { get; }
        string Normalization { get; }
        string Manifest { get; }
        string ErrorModel { get; }

        IGenomeStudioTable GetTableInformation();
        void UpdateProgressMessage(string message);
        void UpdateProgressPercent(int percent);
    }
}
