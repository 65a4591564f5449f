namespace AGInterfaces
{
    partial class IMPORT
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tree = new System.Windows.Forms.TreeView();
            this.btnPasta = new System.Windows.Forms.Button();
            this.lbPercent = new System.Windows.Forms.Label();
            this.cbPercent = new System.Windows.Forms.ComboBox();
            this.ckbAtts = new System.Windows.Forms.CheckBox();
            this.ckbCvtInnerRingsRate = new System.Windows.Forms.CheckBox();
            this.ckbGenerateSHP = new System.Windows.Forms.CheckBox();
            this.btnImportar = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lbStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnPasta
            // 
            this.btnPasta.Location = new System.Drawing.Point(12, 12);
            this.btnPasta.Name = "btnPasta";
            this.btnPasta.Size = new System.Drawing.Size(160, 25);
            this.btnPasta.Text = "Selecionar pasta...";
            this.btnPasta.Click += new System.EventHandler(this.btnPasta_Click);
            // 
            // tree
            // 
            this.tree.CheckBoxes = true;
            this.tree.Enabled = false;
            this.tree.Location = new System.Drawing.Point(12, 43);
            this.tree.Name = "tree";
            this.tree.Size = new System.Drawing.Size(456, 260);
            // 
            // lbPercent
            // 
            this.lbPercent.AutoSize = true;
            this.lbPercent.Location = new System.Drawing.Point(12, 314);
            this.lbPercent.Name = "lbPercent";
            this.lbPercent.Text = "Feições mantidas (%)";
            // 
            // cbPercent
            // 
            this.cbPercent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPercent.Items.AddRange(new object[] { "100", "50", "33", "25", "20", "10" });
            this.cbPercent.Location = new System.Drawing.Point(160, 311);
            this.cbPercent.Name = "cbPercent";
            this.cbPercent.Size = new System.Drawing.Size(70, 21);
            // 
            // ckbAtts
            // 
            this.ckbAtts.AutoSize = true;
            this.ckbAtts.Checked = true;
            this.ckbAtts.Location = new System.Drawing.Point(12, 340);
            this.ckbAtts.Name = "ckbAtts";
            this.ckbAtts.Text = "Importar atributos";
            // 
            // ckbCvtInnerRingsRate
            // 
            this.ckbCvtInnerRingsRate.AutoSize = true;
            this.ckbCvtInnerRingsRate.Location = new System.Drawing.Point(160, 340);
            this.ckbCvtInnerRingsRate.Name = "ckbCvtInnerRingsRate";
            this.ckbCvtInnerRingsRate.Text = "Converter anéis internos";
            // 
            // ckbGenerateSHP
            // 
            this.ckbGenerateSHP.AutoSize = true;
            this.ckbGenerateSHP.Location = new System.Drawing.Point(330, 340);
            this.ckbGenerateSHP.Name = "ckbGenerateSHP";
            this.ckbGenerateSHP.Text = "Gerar shapefile";
            // 
            // btnImportar
            // 
            this.btnImportar.Location = new System.Drawing.Point(368, 368);
            this.btnImportar.Name = "btnImportar";
            this.btnImportar.Size = new System.Drawing.Size(100, 25);
            this.btnImportar.Text = "Importar";
            this.btnImportar.Click += new System.EventHandler(this.btnImportar_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.lbStatus });
            this.statusStrip.Name = "statusStrip";
            // 
            // IMPORT
            // 
            this.ClientSize = new System.Drawing.Size(480, 425);
            this.Controls.Add(this.btnPasta);
            this.Controls.Add(this.tree);
            this.Controls.Add(this.lbPercent);
            this.Controls.Add(this.cbPercent);
            this.Controls.Add(this.ckbAtts);
            this.Controls.Add(this.ckbCvtInnerRingsRate);
            this.Controls.Add(this.ckbGenerateSHP);
            this.Controls.Add(this.btnImportar);
            this.Controls.Add(this.statusStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "IMPORT";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Importar";
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal System.Windows.Forms.TreeView tree;
        private System.Windows.Forms.Button btnPasta;
        private System.Windows.Forms.Label lbPercent;
        internal System.Windows.Forms.ComboBox cbPercent;
        private System.Windows.Forms.CheckBox ckbAtts;
        private System.Windows.Forms.CheckBox ckbCvtInnerRingsRate;
        internal System.Windows.Forms.CheckBox ckbGenerateSHP;
        private System.Windows.Forms.Button btnImportar;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lbStatus;
    }
}
