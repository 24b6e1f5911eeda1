using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace RenriRix
{
    /// <summary>
    /// The gesture tool's main form. The applications, gesture type names and sensitivities come
    /// from settings.txt beside the exe: a first line of gesture type names in type order, then a
    /// line per application with its name and one sensitivity per type, separated by commas.
    /// Choosing an application and a gesture type opens the adjust window for that pair.
    /// </summary>
    public class TFormMain : Form
    {
        public ArrayList AppList;
        public ArrayList SensitiveList;
        public int CurSensitivity;
        public bool IsModified;

        private string[] GestureTypeNames;
        private ListBox lstApp;
        private ListBox lstGesture;
        private TFormAdjust frmAdjust;

        public TFormMain()
        {
            string[] Lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.txt"));
            GestureTypeNames = Lines[0].Split(',');
            AppList = new ArrayList();
            SensitiveList = new ArrayList();
            for (int i = 1; i < Lines.Length; i++)
            {
                string[] Fields = Lines[i].Split(',');
                AppList.Add(Fields[0]);
                string[] Sensitivities = new string[Fields.Length - 1];
                Array.Copy(Fields, 1, Sensitivities, 0, Sensitivities.Length);
                SensitiveList.Add(Sensitivities);
            }

            lstApp = new ListBox();
            lstApp.Name = "lstApp";
            lstApp.SetBounds(12, 12, 200, 160);
            lstApp.Items.AddRange(AppList.ToArray());
            lstApp.SelectedIndexChanged += new EventHandler(lstSelection_SelectedIndexChanged);
            lstGesture = new ListBox();
            lstGesture.Name = "lstGesture";
            lstGesture.SetBounds(224, 12, 160, 160);
            lstGesture.Items.AddRange(GestureTypeNames);
            lstGesture.SelectedIndexChanged += new EventHandler(lstSelection_SelectedIndexChanged);
            this.Controls.Add(lstApp);
            this.Controls.Add(lstGesture);
            this.ClientSize = new System.Drawing.Size(396, 184);
            this.Text = "RenriRix";
        }

        /// <summary>
        /// Gesture types are 1-based: type 1 is the first name.
        /// </summary>
        public string GestureTypeToString(int GestureType)
        {
            return GestureTypeNames[GestureType - 1];
        }

        private void lstSelection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstApp.SelectedIndex < 0 || lstGesture.SelectedIndex < 0)
            {
                return;
            }
            int GestureType = lstGesture.SelectedIndex + 1;
            CurSensitivity = int.Parse(((string[])SensitiveList[lstApp.SelectedIndex])[GestureType - 1]);
            if (frmAdjust == null)
            {
                frmAdjust = new TFormAdjust(this);
            }
            frmAdjust.SetAdustParam(lstApp.SelectedIndex, GestureType, CurSensitivity);
            frmAdjust.Show();
        }

        [STAThread]
        static void Main()
        {
            Application.Run(new TFormMain());
        }
    }
}
