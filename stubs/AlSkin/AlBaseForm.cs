/*
 * 替身：外部皮肤库 AlSkin 的 AlBaseForm（真库没有包源提供）。只含 QZ 用到的成员：
 * BacklightImg 按 BacklightLTRB（左、上、右、下）的边宽不拉伸地画在窗体背景上，
 * Text 画在上边栏，FormSystemBtnSet 在右上角加最小化和关闭按钮（无边框的窗体靠它们最小化、关闭）。
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlSkin.AlForm
{
    /// <summary>
    /// Slices BacklightImg into a 3×3 grid at the BacklightLTRB edge widths and draws each cell
    /// into the matching cell of the client area, so the corners keep their pixel size while the
    /// middle row and column stretch; with edges 10,30,10,10 on a 100×80 image and a 300×200
    /// client, the centre cell 10..90 × 30..70 fills 10..290 × 30..190. Setting either property
    /// repaints the form.
    /// </summary>
    public class AlBaseForm : Form
    {
        [Flags]
        public enum FormSystemBtn
        {
            None = 0,
            MiniButton = 1,
            CloseButton = 2
        }

        private Image backlightImg;
        private Rectangle backlightLTRB;
        private FormSystemBtn formSystemBtnSet;
        private Button miniButton = new Button();
        private Button closeButton = new Button();

        public AlBaseForm()
        {
            this.ResizeRedraw = true;
            this.SetupButton(this.closeButton, "×");
            this.closeButton.Click += delegate { this.Close(); };
            this.SetupButton(this.miniButton, "_");
            this.miniButton.Click += delegate { this.WindowState = FormWindowState.Minimized; };
        }

        private void SetupButton(Button button, string text)
        {
            button.Text = text;
            button.Size = new Size(28, 22);
            button.Visible = false;
            this.Controls.Add(button);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // 系统按钮贴在右上角
            this.closeButton.Location = new Point(this.ClientSize.Width - 30, 2);
            this.miniButton.Location = new Point(this.ClientSize.Width - 60, 2);
            base.OnLayout(levent);
        }

        public Image BacklightImg
        {
            get { return this.backlightImg; }
            set { this.backlightImg = value; this.Invalidate(); }
        }

        /// <summary>
        /// X、Y、Width、Height 依次是左、上、右、下的边宽
        /// </summary>
        public Rectangle BacklightLTRB
        {
            get { return this.backlightLTRB; }
            set { this.backlightLTRB = value; this.Invalidate(); }
        }

        public FormSystemBtn FormSystemBtnSet
        {
            get { return this.formSystemBtnSet; }
            set
            {
                this.formSystemBtnSet = value;
                this.miniButton.Visible = (value & FormSystemBtn.MiniButton) != 0;
                this.closeButton.Visible = (value & FormSystemBtn.CloseButton) != 0;
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Rectangle edge = this.backlightLTRB;
            if (this.backlightImg != null)
            {
                int[] sx = { 0, edge.X, this.backlightImg.Width - edge.Width, this.backlightImg.Width };
                int[] sy = { 0, edge.Y, this.backlightImg.Height - edge.Height, this.backlightImg.Height };
                int[] dx = { 0, edge.X, this.ClientSize.Width - edge.Width, this.ClientSize.Width };
                int[] dy = { 0, edge.Y, this.ClientSize.Height - edge.Height, this.ClientSize.Height };
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        Point[] dest = { new Point(dx[i], dy[j]), new Point(dx[i + 1], dy[j]), new Point(dx[i], dy[j + 1]) };
                        e.Graphics.DrawImage(this.backlightImg, dest, Rectangle.FromLTRB(sx[i], sy[j], sx[i + 1], sy[j + 1]), GraphicsUnit.Pixel);
                    }
                }
            }
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, new Rectangle(edge.X, 0, this.ClientSize.Width, edge.Y),
                this.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
