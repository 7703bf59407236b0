using System.Windows.Forms;

namespace GraphTest
{
    /// <summary>
    /// The settings dialog, opened by key "s": edits AppSettings.Default, saves each change and
    /// redraws the panel with it. The panel does not scroll while the dialog is open.
    /// </summary>
    public class Settings : Form
    {
        private readonly PropertyGrid propertyGrid = new PropertyGrid();

        private MainForm root;

        public Settings()
        {
            Text = "Настройки";
            ClientSize = new System.Drawing.Size(480, 640);
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.SelectedObject = AppSettings.Default;
            propertyGrid.PropertyValueChanged += PropertyGrid_PropertyValueChanged;
            Controls.Add(propertyGrid);
            FormClosed += (sender, e) => root.StartTimer();
        }

        public void RootWindow(MainForm mainForm)
        {
            root = mainForm;
            root.StopTimer();
        }

        private void PropertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            AppSettings.Default.Save();
            root.Recall();
            root.DrawGrid(root.grafx.Graphics);
            root.CreateGridContext();
            root.DrawMainGrid();
            root.DrawMainGrid1();
            root.MoveGrid(root.grafx.Graphics, 0);
        }
    }
}
