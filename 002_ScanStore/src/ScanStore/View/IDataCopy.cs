using System;
using Alrinor.Scanning.Data;
using PdfSharp.Pdf;
using System.Runtime.CompilerServices;

namespace ScanStore.View
{
    /// <summary>
    /// Where the data being shown comes from; None means no source is chosen.
    /// </summary>
    public enum DataSource { None, Local, Scanner}

    public interface IE57Exportable
    {
        void ExportE57(Alrinor.Scanning.Progress progress, System.Threading.CancellationToken cancellationToken);
    }

    /// <summary>
    /// A null result type leaves the choice of report content to the implementation.
    /// </summary>
    public interface IPdfReportable
    {
        ///<summary>
        /// Generates a Pdf page which can be added to a PdfDocument
        ///</summary>
        PdfDocument GeneratePdfReport(ResultType? resultType = null);

        string Filename(ResultType? resultType = null);
    }
}
