/*
 * Shows a window whose button loads a DataTable from an XML file named by the qz app setting and
 * binds it to a grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlSkin;
using AlSkin.AlForm;
using SSQ_TB.Properties;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Configuration;

namespace SSQ_TB
{
    public class QZ : AlBaseForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView result_dgv;
        private System.Windows.Forms.Button hqqz_btn;

        public QZ()
        {
            InitializeComponent();
        }


        /// <summary>
        /// The file is parsed into an XmlDocument first and then re-read from its OuterXml text by
        /// XmlSerializer, which expects the layout a DataTable writes when it is serialized.
        /// Nothing is caught, so a missing setting, an unreadable file or a wrong layout raises an
        /// exception out of this handler, and the message box is not shown.
        /// </summary>
        private void hqqz_btn_Click(object sender, EventArgs e)
        {

            
                XmlDocument doc = new XmlDocument();
                // With no resolver, external references in the file, such as DTDs, are not
                // fetched.
                doc.XmlResolver = null;
                //加载xml文档
                doc.Load(ConfigurationManager.AppSettings["qz"]);
                //创建字符串读取器
                StringReader stringReader = new StringReader(doc.OuterXml);
                //创建默认的 XML 文本阅读器
                XmlReader reader = XmlReader.Create(stringReader);
                //创建反序列化的类
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(DataTable));

                DataTable book = xmlSerializer.Deserialize(reader) as DataTable;
             

                //Mono 的 DataGridView 按显示单元格自动列宽时绑定会越界，绑定时先关掉
                result_dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                result_dgv.DataSource = book;
                result_dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;

                MessageBox.Show("权重列表读取完成！");
                
            
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.result_dgv = new System.Windows.Forms.DataGridView();
            this.hqqz_btn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.result_dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.result_dgv);
            this.groupBox1.Location = new System.Drawing.Point(13, 111);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(775, 358);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // result_dgv
            // 
            this.result_dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.result_dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.result_dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.result_dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.result_dgv.Location = new System.Drawing.Point(3, 17);
            this.result_dgv.Name = "result_dgv";
            this.result_dgv.RowTemplate.Height = 23;
            this.result_dgv.Size = new System.Drawing.Size(769, 338);
            this.result_dgv.TabIndex = 0;
            // 
            // hqqz_btn
            // 
            this.hqqz_btn.Location = new System.Drawing.Point(691, 71);
            this.hqqz_btn.Name = "hqqz_btn";
            this.hqqz_btn.Size = new System.Drawing.Size(94, 40);
            this.hqqz_btn.TabIndex = 7;
            this.hqqz_btn.Text = "获取权重";
            this.hqqz_btn.UseVisualStyleBackColor = true;
            this.hqqz_btn.Click += new System.EventHandler(this.hqqz_btn_Click);
            // 
            // QZ
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BacklightImg = global::SSQ_TB.Properties.Resources.all_inside_bkg;
            this.BacklightLTRB = new System.Drawing.Rectangle(10, 30, 10, 30);
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.hqqz_btn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.FormSystemBtnSet = AlSkin.AlForm.AlBaseForm.FormSystemBtn.MiniButton | AlSkin.AlForm.AlBaseForm.FormSystemBtn.CloseButton;
            this.Name = "QZ";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "权重列表";
            this.Controls.SetChildIndex(this.hqqz_btn, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.result_dgv)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
