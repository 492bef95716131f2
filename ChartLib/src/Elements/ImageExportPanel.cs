using System;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace ChartLib.Elements
{
    /// <summary>
    /// A window that shows the chart as an image and saves it under a name the user confirms.
    /// </summary>
    public class ImageExportPanel : Form
    {
        private readonly ZedGraphControl graphControl;
        private readonly string exportFileName;

        public ImageExportPanel(ZedGraphControl graphControl, string exportFileName)
        {
            this.graphControl = graphControl;
            this.exportFileName = exportFileName;
            Text = "Save Image As";
            Size = new Size(640, 480);

            PictureBox preview = new PictureBox();
            preview.Dock = DockStyle.Fill;
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            preview.Image = graphControl.GraphPane.GetImage();

            Button saveButton = new Button();
            saveButton.Text = "Save...";
            saveButton.Dock = DockStyle.Bottom;
            saveButton.Click += saveButton_Click;

            Controls.Add(preview);
            Controls.Add(saveButton);
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // ZedGraph's own dialog offers the image formats and writes the file.
            graphControl.SaveAs(exportFileName);
            Close();
        }
    }
}
