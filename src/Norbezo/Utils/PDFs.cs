/*
 * Renders every page of a PDF to numbered JPEG files through Ghostscript. Before rendering, it
 * makes sure the output folder exists and clears earlier output.
 */
using GhostscriptSharp;
using System.Drawing;
using System.IO;
using System.Linq;
using GhostscriptSharp.Settings;

namespace Norbezo.Utils
{
    public static class PDFs
    {

        /// <summary>
        /// folderpath is joined to the file pattern with no separator, so it must end with one. The
        /// pattern pdf%03d.jpg produces files such as pdf001.jpg, and the cleanup step deletes any
        /// file whose name starts with pdf.
        /// </summary>
        public static void GenerateImageFromPdf(string pdfFile, string folderpath)
        {
            //creer le dossier edites s'il n'existe pas
            if (!(Directory.Exists(folderpath)))
            {
                Directory.CreateDirectory(folderpath);
            }
            else
            {
                //delete les images
                Directory.GetFiles(folderpath).Where(f => Path.GetFileName(f).StartsWith("pdf")).ToList().ForEach(File.Delete);
            }

            //convertir pdf en png
            GhostscriptPageSize pageSize = new GhostscriptPageSize
            {
                Native = GhostscriptPageSizes.a4
            };

            //very high definition
            GhostscriptSettings settings = new GhostscriptSettings
            {
                Device = GhostscriptDevices.jpeg,
                Page = new GhostscriptPages { AllPages = true },
                Size = pageSize,
                Resolution = new Size(156, 156)
            };

            // A missing PDF returns without rendering, but only after the folder has already been
            // created or cleared.
            if (!File.Exists(pdfFile))
                return;

            GhostscriptWrapper.GenerateOutput(pdfFile, folderpath + "pdf%03d.jpg", settings);
        }


    }

}
