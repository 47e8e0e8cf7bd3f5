// Stand-in of GenomeStudio: what the host hands a report plug-in, read from a tab-delimited table export.
using System;
using System.Collections.Generic;
using System.IO;
using Illumina.GenomeStudio.Reports;

namespace GenomeStudio
{
    internal class ReportInformation : IReportInformationGX
    {
        private Dictionary<string, string> settings = new Dictionary<string, string>();
        private GenomeStudioTable table;
        private string filename;

        // The table file: optional "Key = Value" lines up to a blank line, a header row, then a row per probe.
        public ReportInformation(string tableFile, string reportFile)
        {
            this.filename = Path.GetFullPath(reportFile);

            string[] lines = File.ReadAllLines(tableFile);
            int line = 0;
            if (lines[0].Contains(" = "))
            {
                for (; lines[line].Length > 0; line++)
                {
                    int equals = lines[line].IndexOf(" = ");
                    this.settings[lines[line].Substring(0, equals)] = lines[line].Substring(equals + 3);
                }
                line++;
            }

            string[] header = lines[line].Split('\t');
            List<string[]> rows = new List<string[]>();
            for (line++; line < lines.Length; line++)
            {
                if (lines[line].Length > 0)
                    rows.Add(lines[line].Split('\t'));
            }
            this.table = new GenomeStudioTable(Path.GetFileNameWithoutExtension(tableFile), header, rows,
                this.settings.ContainsKey("Samples") ? Setting("Samples").Split(',') : null);
        }

        private string Setting(string key)
        {
            string value;
            return this.settings.TryGetValue(key, out value) ? value : string.Empty;
        }

        public string Filename { get { return this.filename; } }
        public string ProjectName { get { return Setting("Project"); } }
        public string AnalysisName { get { return Setting("Analysis"); } }
        public string Normalization { get { return Setting("Normalization"); } }
        public string Manifest { get { return Setting("Array Content"); } }
        public string ErrorModel { get { return Setting("Error Model"); } }

        public IGenomeStudioTable GetTableInformation()
        {
            return this.table;
        }

        public void UpdateProgressMessage(string message)
        {
            Console.WriteLine(message);
        }

        public void UpdateProgressPercent(int percent)
        {
            Console.WriteLine("Progress: " + percent + "%");
        }
    }
}
