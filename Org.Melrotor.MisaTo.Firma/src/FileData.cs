/*
 * Holds one file's row in a signing grid: a display name, a status text and a status icon, plus
 * the file's paths in IO. Callers report progress through change_status, which stores the status
 * and an optional error detail. update_status_work then rebuilds the text and icon from them and
 * repaints parent_grid when one is attached. Static helpers search an ArrayList of these entries
 * by input folder, input path or name.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Org.Melrotor.MisaTo.API_Firma;

namespace Org.Melrotor.MisaTo.Firma
{
    class FileData
    {
        string name = "";
        string state = "";
        Image result;
        /// <summary>
        /// A one-pixel bitmap used as the icon for a new entry and for the waiting state, so the
        /// image is empty rather than null.
        /// </summary>
        Image blank = new Bitmap(1, 1);

        /// <summary>
        /// Optional. When it is set, every status change repaints this grid so the new text and
        /// icon appear.
        /// </summary>
        public DataGridView parent_grid;

        public FileData()
        {
            result = blank;
        }
        public string Nombre { get { return name; } set { name = value; } }
        public string Estado { get { return state; } set { state = value; } }

        private status _status;

        private String _error;

        public void change_status(status st)
        {
            _status = st;
            // Clears any detail left from an earlier error, so a later Error set through this
            // overload shows just "Error".
            _error = null;
            update_status();
        }

        public void change_status(status st, String errorDetail)
        {
            _status = st;
            _error = errorDetail;
            update_status();
        }
        void update_status()
        {
            update_status_work();
        }

        void update_status_work()
        {
            // A status value that no branch matches leaves state and result as they were, but the
            // grid is still refreshed.
            if (_status == status.None)
            {
                state = Lang.getString("Waiting for signature / stamp");
                result = blank;

            }
            else if (_status == status.Processing)
            {
                state = Lang.getString("Processing...");
                result = Properties.Resources.espera;
            }
            else if (_status == status.Error)
            {
                if (_error == null)
                {
                    state = "Error";
                }
                else
                {
                    // Example: the detail "file locked" gives "Error. file locked". Neither this
                    // text nor the plain "Error" goes through Lang.
                    state = "Error. " + _error;
                }
                result = Properties.Resources.no;
            }
            else if (_status == status.Signing)
            {
                state = Lang.getString("Signing...");
                result = Properties.Resources.espera;
            }
            else if (_status == status.Ok)
            {
                state = Lang.getString("Signature / Stamp completed");
                result = Properties.Resources.si;
            }

            if (parent_grid != null)
            {
                parent_grid.Refresh();
            }
        }

        /// <summary>
        /// Returns each distinct IO.inputFolder once, in first-seen order. For example, files in
        /// folders A, B and A give [A, B].
        /// </summary>
        public static ArrayList getAllDirs(ArrayList files)
        {
            ArrayList result = new ArrayList();

            for (int i = 0; i < files.Count; i++)
            {
                FileData file = (FileData)files[i];
                if (!result.Contains(file.IO.inputFolder))
                {
                    result.Add(file.IO.inputFolder);
                }
            }

            return result;
        }

        /// <summary>
        /// Uses an exact Equals match against IO.fileIn and returns true at the first hit. An empty
        /// list gives false.
        /// </summary>
        public static bool Exists(ArrayList files, string path)
        {
            for (int i = 0; i < files.Count; i++)
            {
                FileData file = (FileData)files[i];
                if (file.IO.fileIn.Equals(path))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the first entry whose IO.name equals name, or -1 when none does.
        /// Later duplicates are never reported.
        /// </summary>
        public static int positionOfFile(ArrayList files, string name)
        {
            for (int i = 0; i < files.Count; i++)
            {
                FileData file = (FileData)files[i];
                if (file.IO.name.Equals(name))
                {
                    return i;
                }
            }

            return -1;
        }

        public Image Resultado
        {
            get { return result; }
            set { result = value; }
        }
        public FileDataIO IO = new FileDataIO();
    }
}
