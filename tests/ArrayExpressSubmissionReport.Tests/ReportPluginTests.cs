using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ArrayExpressSubmissionReport.Tests
{
    // Runs the plug-in in the GenomeStudio stand-in as a user does: mono, with MONO_IOMAP=all, on a table file.
    public class ReportPluginTests : IDisposable
    {
        private static readonly DirectoryInfo TestBin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// Five parents up from the test assembly's folder is the repository folder. The path goes
        /// up through the last two folder names, bin, the test project and tests. The host's build
        /// is looked up under the same last two folder names.
        /// </summary>
        private static readonly string HostDir = Path.Combine(TestBin.Parent.Parent.Parent.Parent.Parent.FullName,
            "stubs", "GenomeStudio", "bin", TestBin.Parent.Name, TestBin.Name);

        private const string Table =
            "Project = Liver\nAnalysis = Run1\nNormalization = Average\nArray Content = HumanHT-12_V4.bgx\nError Model = Illumina Custom\n\n" +
            "PROBE_ID\tSYMBOL\tS1.AVG_Signal\tS1.Detection Pval\tS1.BEAD_STDERR\tS2.AVG_Signal\tS2.Detection Pval\tS2.BEAD_STDERR\n" +
            "ILMN_1\tEEF1A1\t412.5\t0\t8.1\t398.7\t0.001\t7.9\n" +
            "ILMN_2\tIPO13\t97.6\t0.2987\t6.5\t143.2\t0.0886\t8.1\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder, and
        /// Dispose deletes it with everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Each Run writes this out, so a test can change it to feed the host another table.
        /// </summary>
        private string table = Table;
        private string output;

        public ReportPluginTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private string DataFile
        {
            get { return Path.Combine(this.folder, "Liver_Run1_ArrayExpress_DataFile.txt"); }
        }

        /// <summary>
        /// Returns the host's exit code. The host takes the file name without its extension as the
        /// data table's name, so tableName decides which table the plug-in must ask for.
        /// </summary>
        private int Run(string hostDir, string tableName, params string[] properties)
        {
            string tableFile = Path.Combine(this.folder, tableName + ".txt");
            File.WriteAllText(tableFile, this.table);
            // Each property is quoted so that a value with spaces reaches the host as one
            // argument. report.txt is relative and resolves against the working directory set
            // below.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(hostDir, "GenomeStudio.exe") + "\" \"" + tableFile + "\" report.txt " +
                string.Join(" ", properties.Select(p => "\"" + p + "\"")));
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.WorkingDirectory = this.folder;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process host = Process.Start(start))
            {
                // Standard output comes first, then standard error, so Contains checks see both
                // progress lines and error messages.
                this.output = host.StandardOutput.ReadToEnd() + host.StandardError.ReadToEnd();
                host.WaitForExit();
                return host.ExitCode;
            }
        }

        // A copy of the stand-in's built folder, with the plug-in's folder under its report plug-ins.
        private string CopyHost()
        {
            string host = Path.Combine(this.folder, "GenomeStudio");
            foreach (string file in Directory.GetFiles(HostDir, "*", SearchOption.AllDirectories))
            {
                // Cutting off the HostDir prefix keeps each file at its place relative to the host
                // folder, including the plug-in's subfolder.
                string copy = host + file.Substring(HostDir.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return host;
        }

        private string[] DataLines()
        {
            // The first seven lines come before the column header, so dropping them leaves the
            // header and one line per probe.
            return File.ReadAllLines(DataFile).Skip(7).ToArray();
        }

        [Fact]
        public void ReportWritesDataFileSummaryAndCoverPageAndWritesThemAnew()
        {
            Assert.Equal(0, Run(HostDir, "Sample Probe Profile"));
            Assert.Contains("Creating file: Liver_Run1_ArrayExpress_DataFile.txt", this.output);

            string[] data = File.ReadAllLines(DataFile);
            Assert.Equal(new[] { "Normalization = Average", "Array Content = HumanHT-12_V4.bgx", "Error Model = Illumina Custom" }, data.Skip(1).Take(3));
            // By default only PROBE_ID and each sample's AVG_Signal and Detection Pval are kept,
            // so SYMBOL and BEAD_STDERR are dropped.
            Assert.Equal(new[]
            {
                "PROBE_ID\tS1.AVG_Signal\tS1.Detection Pval\tS2.AVG_Signal\tS2.Detection Pval",
                "ILMN_1\t412.5\t0\t398.7\t0.001",
                "ILMN_2\t97.6\t0.2987\t143.2\t0.0886"
            }, DataLines());

            string summaryFile = Path.Combine(this.folder, "Liver_Run1_ArrayExpress_ExperimentSummaryFile.txt");
            string[] summary = File.ReadAllLines(summaryFile);
            // Skip(2) passes the section title and the line after it. Each remaining line is one
            // hybridization, split on tabs.
            string[][] hybridizations = summary.SkipWhile(l => l != "Hybridization section").Skip(2)
                .Select(l => l.Split('\t')).ToArray();
            Assert.Equal(new[] { "S1", "S2" }, hybridizations.Select(h => h[5]));
            Assert.All(hybridizations, h => Assert.Equal(new[] { "Liver_Run1_ArrayExpress_DataFile.txt", "Average" }, new[] { h[3], h[6] }));

            Assert.Equal(this.folder, File.ReadAllLines(Path.Combine(this.folder, "report.txt"))[1]);

            File.WriteAllText(DataFile, "old");
            Assert.Equal(0, Run(HostDir, "Sample Probe Profile"));
            Assert.Contains("Deleting existing file: " + DataFile, this.output);
            Assert.Contains("Deleting existing file: " + summaryFile, this.output);
            Assert.Equal(data.Skip(7), DataLines());

            // A view whose super columns (here groups) are not the project's samples: a column set and a Hybridization row per super column.
            this.table = "Samples = A,B,C\n" + Table;
            Assert.Equal(0, Run(HostDir, "Group Probe Profile", "DataTableName=Group Probe Profile"));
            Assert.Equal(data.Skip(7), DataLines());
            Assert.Equal(summary, File.ReadAllLines(summaryFile));
        }

        [Fact]
        public void InputFileColumnsPropertyChoosesTheColumnsThatTheTableHas()
        {
            // NOPE names no column and is dropped. SYMBOL is independent and comes once, while
            // BEAD_STDERR is a sub column and comes once per sample.
            Assert.Equal(0, Run(HostDir, "Sample Probe Profile", "InputFileColumns=SYMBOL,BEAD_STDERR,NOPE"));
            Assert.Contains("[Algorithm Input Parameters] InputFileColumns = SYMBOL,BEAD_STDERR,NOPE", this.output);
            Assert.Equal(new[] { "SYMBOL\tS1.BEAD_STDERR\tS2.BEAD_STDERR", "EEF1A1\t8.1\t7.9", "IPO13\t6.5\t8.1" }, DataLines());
        }

        [Fact]
        public void ConfigFileNamesTheTableAndAnEmptyOrMissingValueKeepsTheDefault()
        {
            string host = CopyHost();
            string config = Path.Combine(host, "Modules", "BSGX", "ReportPlugins", "GXDataSubmissionReports", "ArrayExpressSubmissionReport.dll.config");
            File.WriteAllText(config,
                "<configuration><appSettings><add key=\"InputFileColumns\" value=\"\"/><add key=\"DataTableName\" value=\"Group Probe Profile\"/></appSettings></configuration>");
            // The empty InputFileColumns keeps the default columns, while DataTableName comes from
            // the config, so the table file is named to match.
            Assert.Equal(0, Run(host, "Group Probe Profile"));
            Assert.Contains("DataTableName = Group Probe Profile", this.output);
            Assert.Equal("PROBE_ID\tS1.AVG_Signal\tS1.Detection Pval\tS2.AVG_Signal\tS2.Detection Pval", DataLines()[0]);

            // With no settings at all, the table name falls back to Sample Probe Profile.
            File.WriteAllText(config, "<configuration><appSettings/></configuration>");
            Assert.Equal(0, Run(host, "Sample Probe Profile"));
            Assert.Equal("PROBE_ID\tS1.AVG_Signal\tS1.Detection Pval\tS2.AVG_Signal\tS2.Detection Pval", DataLines()[0]);
        }

        [Fact]
        public void PluginOutsideGXDataSubmissionReportsMissesItsConfigFile()
        {
            string host = CopyHost();
            string plugins = Path.Combine(host, "Modules", "BSGX", "ReportPlugins");
            Directory.Move(Path.Combine(plugins, "GXDataSubmissionReports"), Path.Combine(plugins, "Other"));
            // Exit code 1 is what the host's second try block returns on any exception raised by a
            // plug-in.
            Assert.Equal(1, Run(host, "Sample Probe Profile"));
            Assert.Contains("Missing config file", this.output);
        }

        [Fact]
        public void HostListsThePluginInformation()
        {
            Assert.Equal(0, Run(HostDir, "Sample Probe Profile"));
            // Console.WriteLine ends lines with Environment.NewLine, so the five lines must appear
            // together and in this order.
            Assert.Contains(string.Join(Environment.NewLine, "Plug-in: ArrayExpress Submission Report", "  Author = Illumina",
                "  Company = Illumina, Inc.", "  Version = 2.0.0", "  CreateDate = 23 Oct 2007"), this.output);
        }
    }
}
