/*
 * Puts the found paths into a spreadsheet through Excel COM interop. The constructor starts a
 * hidden Excel instance. When there is at least one path, Run takes or adds a workbook, renames
 * its active sheet, fills column A and then shows Excel with the report.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Diagnostics;

using System.Reflection;

using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

namespace FindDebugBinaries
{
    public class ExcelReportGenerator:ReportGenerator
    {
        private Excel.ApplicationClass m_excelApp;
        private Excel._Workbook m_xlWB;
        public override void Run()
        {
            // With no paths, no workbook is created and Excel stays hidden.
            if (m_FileList.Length == 0)
            {
                return;
            }
            Excel.ApplicationClass excelApp = m_excelApp;
            excelApp.Visible = false;
            GenerateReport();
        }
        public ExcelReportGenerator(String[] Files, String outputFileName, String rootDirectory)
            :base(Files, outputFileName, rootDirectory)
        {
            m_excelApp = new Excel.ApplicationClass();
            m_excelApp.Visible = false;
        }

        private Excel._Workbook GetExcelWorkbook()
        {
            // Missing.Value fills the optional template argument of Workbooks.Add.
            if (m_excelApp.Workbooks.Count == 0)
            {
                m_xlWB = m_excelApp.Workbooks.Add(Missing.Value);

            }
            else
            {
                m_xlWB = m_excelApp.ActiveWorkbook;
            }
            return m_xlWB;
        }

        /// <summary>
        /// Renames the active sheet of the active workbook instead of adding one, so
        /// GetExcelWorkbook must have run first.
        /// </summary>
        private Excel._Worksheet CreateNewWorksheet(String name)
        {
            Excel._Worksheet worksheet =(Excel._Worksheet)m_excelApp.ActiveWorkbook.ActiveSheet;
            Excel._Worksheet newSheet = (Excel._Worksheet)m_excelApp.ActiveWorkbook.ActiveSheet; ;
            newSheet.Name = name;
            return newSheet;
        }

        public void GenerateReport()
        {
            GetExcelWorkbook();
            Excel._Worksheet worksheet = CreateNewWorksheet("Debug Build Files Report");
            worksheet.Cells[(Int32)1, (Int32)1] = "Debug File Path";
            // Paths start under the header in row 2, so 3 paths fill rows 2 to 4 and leave inumber
            // at 5.
            Int32 inumber = 2;
            foreach(String file in m_FileList)
            {
                worksheet.Cells[inumber, 1] = file;
                ++inumber;
            }
            
            // Auto fit columns
            {
                Char lastColumn = 'B';
                String columnRange = lastColumn + "" + (inumber - 2);
                
                // header
                Excel.Range range = worksheet.get_Range("A1", lastColumn + "1");
                range.Font.Bold = true;

                // the remaining over the data
                range = worksheet.get_Range("A1", columnRange);
                worksheet.Columns.AutoFit();

            }
            // The report is left open in the visible instance, and nothing here saves it to disk.
            m_excelApp.Visible = true;
        }
    }
}
