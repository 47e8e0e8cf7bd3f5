using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using Illumina.GenomeStudio.Reports;

namespace ArrayExpressSubmissionReport
{
    internal class ArrayExpressSubmissionReportProperties
    {
        private KeyValueConfigurationCollection appSettings;

        private System.Configuration.Configuration config;
    
        //**********************************
        //User parameters below

        //The following data are required to be populated in the input file output (comma delimited list of column names): 
        protected string inputFileColumns = "PROBE_ID,AVG_Signal,Detection Pval";

        protected string dataTableName = "Sample Probe Profile";

        // 1) Create a new empty file named "ArrayExpressSubmissionReport.dll.config" inside the Modules\BSGX\ReportPlugins\GXDataSubmissionReports
        // directory in the GenomeStudio application folder.

        // 2) Copy and paste the following lines into the new empty file:
        //
        // <?xml version="1.0" encoding="utf-8" ?>
        // <configuration>
        //   <appSettings>
        //     <add key="InputFileColumns" value="PROBE_ID,AVG_Signal,Detection Pval"/>
        //     <add key="DataTableName" value="Sample Probe Profile"/>
        //   </appSettings>
        // </configuration>
        //
        // 3) Customize the values in the following block :
        //     <add key="InputFileColumns" value="PROBE_ID,AVG_Signal,Detection Pval"/>
        //     <add key="DataTableName" value="Sample Probe Profile"/>
        //
        //  PROBE_ID, AVG_Signal and Detection Pval are example column names. 
        //  Use the column names from the GenomeStudio project you wish to export as assays in the InputFile.
        //  Please see the product documentation for a complete list of  column names and their view in the UI.
        //  "Sample Probe Profile" is the name of the view in the UI from which the data are to be exported as assays.
        //
        // 4) If the name of the config file is anything other than the default given in the template above, please update the name of the string
        // constant property <dllFile> below in the ArrayExpressSubmissionReportProperties class.
        //
        public ArrayExpressSubmissionReportProperties()
        {
            string dllFile = Path.Combine(Application.StartupPath, "Modules\\BSGX\\ReportPlugins");
            dllFile = Path.Combine(dllFile, "GXDataSubmissionReports");
            dllFile = Path.Combine(dllFile, this.dllFile);

            if (File.Exists(dllFile))
            {
                this.config = ConfigurationManager.OpenExeConfiguration(dllFile);
                this.appSettings = config.AppSettings.Settings;
                SetProperties();
            }
            else
            {
                throw new Exception("Missing config file: " + dllFile);
            }
        }
        private void SetProperties()
        {
            if (this.appSettings["InputFileColumns"] != null && !string.IsNullOrEmpty(this.appSettings["InputFileColumns"].Value))
                this.inputFileColumns = this.appSettings["InputFileColumns"].Value;
            if (this.appSettings["DataTableName"] != null && !string.IsNullOrEmpty(this.appSettings["DataTableName"].Value))
                this.dataTableName = this.appSettings["DataTableName"].Value;
        }

        // DO NOT edit below this line.
        protected string dllFile = "ArrayExpressSubmissionReport.dll";

        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("The comma-delimited list of input file value columns.  These follow a controlled vocabulary.")]
        public string InputFileColumns
        {
            get { return this.inputFileColumns; }
            set { this.inputFileColumns = value; }
        }

        [Browsable(true)]
        [Category("Algorithm Input Parameters")]
        [Description("The name of the GX data table to use.")]
        public string DataTableName
        {
            get { return this.dataTableName; }
            set { this.dataTableName = value; }
        }
    }

    public class ArrayExpressSubmissionReportPlugin  : ReportPluginGX
    {
        // User parameters
        static ArrayExpressSubmissionReportProperties properties = new ArrayExpressSubmissionReportProperties();

        // Common parameters
        private IReportInformationGX reportData;
        private string dataFile = string.Empty;
        private string summaryFile = string.Empty;

        public ArrayExpressSubmissionReportPlugin()
        {
        }
        
        public override void GenerateReport(IReportInformationGX reportData)
        {
            this.reportData = reportData;

            //Create file path for the dataFile
            FileInfo mainFileInfo = new FileInfo(reportData.Filename);
            string reportOutputDir = mainFileInfo.DirectoryName;

            GenerateDataFile(reportOutputDir);
            GenerateExperimentSummaryFile(reportOutputDir);
            GenerateCoverPage();
        }

        private void GenerateExperimentSummaryFile(string reportOutputDir)
        {

            summaryFile = Path.Combine(reportOutputDir, this.reportData.ProjectName + "_" + 
                         this.reportData.AnalysisName + "_ArrayExpress_ExperimentSummaryFile.txt");

            if (File.Exists(summaryFile))
            {
                reportData.UpdateProgressMessage("Deleting existing file: " + summaryFile);
                File.Delete(summaryFile);
            }

            using (TextWriter tw = new StreamWriter(summaryFile, false))
            {

                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Experiment section");
                sb.AppendLine("domain");
                sb.AppendLine("accession");
                sb.AppendLine("quality_control");
                sb.AppendLine("experiment_design_type");
                sb.AppendLine("name");
                sb.AppendLine("description");
                sb.AppendLine("release_date");
                sb.AppendLine("submission_date");
                sb.AppendLine("submitter");
                sb.AppendLine("submitter_email");
                sb.AppendLine("publication_title");
                sb.AppendLine("authors");
                sb.AppendLine("journal");
                sb.AppendLine();

                tw.Write(sb.ToString());


                StringBuilder sb1 = new StringBuilder();

                sb1.AppendLine("Protocol section");
                sb1.Append("accession\t");
                sb1.Append("text\t");
                sb1.Append("name\n");
                sb1.Append("<Protocol ID>\t");
                sb1.Append("<Protocol text>\t");
                sb1.Append("<Protocol name>\n");
                sb1.AppendLine();

                tw.Write(sb1.ToString());

                StringBuilder sb2 = new StringBuilder();

               sb2.AppendLine("Hybridization section");
               sb2.Append("BioSource\t");
               sb2.Append("LabeledExtract\t");
               sb2.Append("Dye\t");
               sb2.Append("File[raw]\t");
               sb2.Append("Array[accession]\t");
               sb2.Append("Hybridization\t");
               sb2.Append("Normalization\t");
               sb2.Append("Protocol[transformation]\t");
               sb2.Append("File[transformed]\t");
               sb2.Append("FactorValue[Sample]\t");
               sb2.Append("BioMaterialCharacteristics[Organism]\t");
               sb2.Append("BioMaterialCharacteristics[Sex]\n");

               // Write section for each sample
               string tableName = properties.DataTableName;
               
               string[] sampleNames = this.reportData.GetTableInformation().SuperColumnNames(tableName);

               FileInfo fi = new FileInfo(dataFile);
               string fileName = fi.Name;

               for (int j = 0; j < sampleNames.Length; j++)
               {
                   sb2.Append("<BioSource>" + "\t");
                   sb2.Append("<LabeledExtract>" + "\t");
                   sb2.Append("<Dye>" + "\t");
                   sb2.Append(fileName + "\t");
                   sb2.Append("<accession>" + "\t");
                   sb2.Append(sampleNames[j] + "\t");
                   sb2.Append(this.reportData.Normalization + "\t");
                   sb2.Append("<Protocol ID>" + "\t");
                   sb2.Append("<File[transformed]>" + "\t");
                   sb2.Append("<Sample>" + "\t");
                   sb2.Append("<Organism>" + "\t");
                   sb2.Append("<Sex>" + "\n");
               }
               
               tw.Write(sb2.ToString());
            }
        }

        private void GenerateDataFile(string reportOutputDir)
        {
            IGenomeStudioTable table = reportData.GetTableInformation();

            //Get all Sample (sub) categories and store in an array
            string tableName = properties.DataTableName;

            string[] superNames = this.reportData.GetTableInformation().SuperColumnNames(tableName);

            //Get index for each Sample in the table
            int[] superIndices = new int[superNames.Length];

            for (int s = 0; s < superNames.Length; s++)
                superIndices[s] = this.reportData.GetTableInformation().SuperColumnIndex(tableName, superNames[s]);

            //Get number of records in the data table
            int maxRows = table.NumberOfRows(properties.DataTableName);

            int maxSamples = superNames.Length;

            string fileName = reportData.ProjectName + "_" + this.reportData.AnalysisName + "_ArrayExpress_DataFile.txt";
            
            dataFile = Path.Combine(reportOutputDir, fileName);

            if (File.Exists(dataFile))
            {
                reportData.UpdateProgressMessage("Deleting existing file: " + dataFile);
                File.Delete(dataFile);
            }
            using (TextWriter tw = new StreamWriter(dataFile, false))
            {
                //Read the parameter "InputFileColumns"and convert it to main columns (Ind_Col) and sample columns (Sub_Col).
                string[] inputCols = properties.InputFileColumns.Split(',');

                string[] indCols = GetIndependentColumns(inputCols, tableName);

                string[] subCols = GetSubColumns(inputCols, tableName);

                // Write a heading.
                StringBuilder sbHeading = new StringBuilder();
                string moduleFile = Path.Combine(Application.StartupPath, @"Modules\BSGX\BeadStudioGXBSM.dll");
                System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(moduleFile);
                sbHeading.AppendLine("Illumina Inc. BeadStudio version " + fi.FileVersion);
                sbHeading.AppendLine("Normalization = " + this.reportData.Normalization);
                sbHeading.AppendLine("Array Content = " + this.reportData.Manifest);
                sbHeading.AppendLine("Error Model = " + this.reportData.ErrorModel);
                sbHeading.AppendLine("DateTime = " + DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                sbHeading.AppendLine("Local Settings = " + CultureInfo.CurrentCulture.Name);
                tw.WriteLine(sbHeading.ToString());

                //Create a header line for the output file

                StringBuilder sbColNames = new StringBuilder();
                for (int c = 0; c < indCols.Length; c++)
                {
                    sbColNames.Append(indCols[c]);
                    sbColNames.Append("\t");
                }

                for (int j = 0; j < maxSamples; j++)
                {
                    for (int k = 0; k < subCols.Length; k++)
                    {
                        sbColNames.Append(superNames[j] + "." + subCols[k]);
                        if (j != maxSamples - 1 || k != (subCols.Length - 1))
                        {
                            sbColNames.Append("\t");
                        }
                    }
                }
                tw.WriteLine(sbColNames.ToString());

                // write a data line for each record in the GenomeStudio table
                for (int r = 0; r < maxRows; r++)
                {
                    // update progress every 500 records
                    if (r % 500 == 0)
                    {
                        string progMessage = "Creating file: " + fileName + "\n";
                        progMessage += "Writing record number: " + (r + 1) + " of " +
                            maxRows;
                        reportData.UpdateProgressMessage(progMessage);
                        reportData.UpdateProgressPercent((r * 100) / maxRows);
                    }

                    //build the data for the next line in the output file
                    StringBuilder sbData = new StringBuilder();

                    //Report independent columns (Ind_Col)
                    for (int c = 0; c < indCols.Length; c++)
                    {
                        sbData.Append(getColumnValue(tableName, indCols[c], 0, r));
                        sbData.Append("\t");
                    }
                    //Report Sub-col for each (Super_Col) sample
                    for (int j = 0; j < maxSamples; j++)
                    {
                        for (int k = 0; k < subCols.Length; k++)
                        {
                            sbData.Append(getColumnValue(tableName, subCols[k], superIndices[j], r));
                            if (j != maxSamples - 1 || k != (subCols.Length - 1))
                            {
                                sbData.Append("\t");
                            }
                        }
                    }

                    //Print raw of data in the output file
                    tw.WriteLine(sbData.ToString());
                }
            };
        }

        private void GenerateCoverPage()
        {
            // Create output file.
            using (TextWriter tw = new StreamWriter(reportData.Filename, false))
            {
                tw.WriteLine("The ArrayExpress Data Submission Reports were created at:");
                FileInfo fi = new FileInfo(summaryFile);
                tw.WriteLine(fi.DirectoryName);
                tw.WriteLine();
                tw.WriteLine("Please see http://www.ebi.ac.uk/cgi-bin/microarray/tab2mage.cgi " + 
                             "for ArrayExpress Tab2MAGE submission site.");
                tw.WriteLine();
                tw.WriteLine("Please see http://www.ebi.ac.uk/miamexpress/help/tab2mage_help.html " +
                             "for ArrayExpress Tab2MAGE submission help.");
                tw.WriteLine();
                tw.WriteLine();
            }
        }

        /// <summary>
        /// Gets the validated set of column names comprising the Independent Columns in the GX table.
        /// </summary>
        private string[] GetIndependentColumns(string[] InputFileColumns, string tableName)
        {
            // Get the set of column names that are independent column names.
            List<string> independentColumns = new List<string>();
            for (int i = 0; i < InputFileColumns.Length; i++)
            {
                int indIndex = this.reportData.GetTableInformation().IndependentColumnIndex(tableName, InputFileColumns[i]);
                if (indIndex != -1)
                {
                    independentColumns.Add(InputFileColumns[i]);
                }
            }
            return independentColumns.ToArray();
        }

        /// <summary>
        /// Gets the validated set of column names comprising the subColumns in the GX table.
        /// </summary>
        private string[] GetSubColumns(string[] InputFileColumns, string tableName)
        {
            // Get the set of column names that are subcolumn names.
            List<string> subColumns = new List<string>();
            for (int i = 0; i < InputFileColumns.Length; i++)
            {
                int subIndex = this.reportData.GetTableInformation().SubColIndex(tableName, InputFileColumns[i]);
                if (subIndex != -1)
                {
                    subColumns.Add(InputFileColumns[i]);
                }
            }
            return subColumns.ToArray();
        }

        public override object ReportProperties
        {
            set { }
            get { return properties; }
        }

        /// <summary>
        /// Uses the table interface to retrieve an individual cell of data based on the table name, 
        /// the super column, and the column name.
        /// </summary>
        /// <param name="tableName">The name of the GX datatable tab to read</param>
        /// <param name="columnName">The name of the column to read from</param>
        /// <param name="superColumnIndex">The super column being referenced. For Independent Columns, 
        /// this value is ignored</param>
        /// <param name="recordNum">The record number of the row to read</param>
        /// <returns>An object, which may be numeric or a string, with the value of the desired cell.</returns>
        private object getColumnValue(string tableName, string columnName, int superColumnIndex, int recordNum)
        {
            object theValue = 0;
            int subIndex = this.reportData.GetTableInformation().SubColIndex(tableName, columnName);
            int indIndex = this.reportData.GetTableInformation().IndependentColumnIndex(tableName, columnName);
            if (subIndex == -1)
            {
                theValue = this.reportData.GetTableInformation().IndependentColumnValue(tableName, recordNum, indIndex);
            }
            else
            {
                theValue = this.reportData.GetTableInformation().SubColumnValue(tableName, recordNum, superColumnIndex, subIndex);
            }
            return theValue;
        }

        private static void TestTableInterface(IReportInformationGX reportData, TextWriter tw)
        {
            IGenomeStudioTable table = reportData.GetTableInformation();

            int totalTables = table.TableNames().Length;

            int totalTablesIterated = 1;
            // get names of all table
            foreach (string tableName in table.TableNames())
            {
                // get column counts for named table
                tw.WriteLine("Table name = " + tableName);
                tw.WriteLine("\tColumns = " + table.NumberOfColumns(tableName));
                tw.WriteLine("\tRows = " + table.NumberOfRows(tableName));
                tw.WriteLine("\tSub Columns = " + table.NumberOfSubColumns(tableName));
                tw.WriteLine("\tSuper Columns = " + table.NumberOfSuperColumns(tableName));

                // get names of all columns in named table
                foreach (string columnName in table.AllColumnNames(tableName))
                {
                    tw.WriteLine("\tColumn name = " + columnName);
                    if (table.ColumnType(tableName, columnName) != null)
                        tw.WriteLine("\tColumn Type = " + table.ColumnType(tableName, columnName).ToString());
                    tw.WriteLine("\tColumn Index = " + table.ColumnIndex(tableName, columnName));
                    if (table.SubColIndex(tableName, columnName) != -1)
                        tw.WriteLine("\tSub Column Index = " + table.SubColIndex(tableName, columnName));

                    // get table values for first 5 rows
                    for (int i = 0; i < 5; i++)
                    {
                        int columnIndex = table.ColumnIndex(tableName, columnName);
                        int subIndex = table.SubColIndex(tableName, columnName);

                        if (columnIndex == -1)
                            break;

                        try
                        {
                            object value;
                            if (subIndex == -1)
                            {
                                value = table.IndependentColumnValue(tableName, i, columnIndex);
                            } else {
                                value = table.SubColumnValue(tableName, i, columnIndex, subIndex);
                            }
                            
                            if (value == null)
                                break;
                            tw.WriteLine("\t\tvalue for " + i +
                                " = " + value.ToString());
                        }
                        catch (Exception exc)
                        {
                            Console.Out.WriteLine(exc.StackTrace);
                            break;
                        }
                    }
                }

                // display some progress so the user knows something is happening
                int percentDone = (int)(((double)totalTablesIterated++ / (double)totalTables) * 100);
                reportData.UpdateProgressPercent(percentDone);
            }

        }

        // Helper Functions
        public override string ToString()
        {
            return "I am an object of Type: " + this.GetType().FullName;
        }

        // Plugin information
        public override string Name // required
        {
            get { return "ArrayExpress Submission Report"; }
        }

        public override string Author // optional
        {
            get { return "Illumina"; }
        }

        public override string Company // optional
        {
            get { return "Illumina, Inc."; }
        }

        public override string Version// optional
        {
            get { return "2.0.0"; }
        }

        public override string CreateDate // optional
        {
            get { return "23 Oct 2007"; }
        }
    }
}
