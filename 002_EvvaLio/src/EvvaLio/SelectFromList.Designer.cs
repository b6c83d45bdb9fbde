namespace EvvaLio {
    partial class SelectFromList {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
                }
            base.Dispose(disposing);
            }

        private void InitializeComponent() {
            this.lb = new System.Windows.Forms.ListBox();
            this.OKButt = new System.Windows.Forms.Button();
            this.CancelButt = new System.Windows.Forms.Button();
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lb
            // 
            this.lb.FormattingEnabled = true;
            this.lb.ItemHeight = 15;
            this.lb.Location = new System.Drawing.Point(14, 38);
            this.lb.Name = "lb";
            this.lb.Size = new System.Drawing.Size(401, 349);
            this.lb.TabIndex = 0;
            // 
            // OKButt
            // 
            this.OKButt.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButt.Location = new System.Drawing.Point(14, 395);
            this.OKButt.Name = "OKButt";
            this.OKButt.Size = new System.Drawing.Size(76, 31);
            this.OKButt.TabIndex = 1;
            this.OKButt.Text = "OK";
            this.OKButt.UseVisualStyleBackColor = true;
            this.OKButt.Click += new System.EventHandler(this.OKButt_Click);
            // 
            // CancelButt
            // 
            this.CancelButt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButt.Location = new System.Drawing.Point(307, 395);
            this.CancelButt.Name = "CancelButt";
            this.CancelButt.Size = new System.Drawing.Size(108, 31);
            this.CancelButt.TabIndex = 2;
            this.CancelButt.Text = "Cancel";
            this.CancelButt.UseVisualStyleBackColor = true;
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(14, 10);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(41, 15);
            this.label.TabIndex = 3;
            this.label.Text = "label1";
            // 
            // SelectFromList
            // 
            this.AcceptButton = this.OKButt;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButt;
            this.ClientSize = new System.Drawing.Size(428, 440);
            this.Controls.Add(this.label);
            this.Controls.Add(this.CancelButt);
            this.Controls.Add(this.OKButt);
            this.Controls.Add(this.lb);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SelectFromList";
            this.Text = "SelectFromList";
            this.Load += new System.EventHandler(this.SelectFromList_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
            }

        private System.Windows.Forms.ListBox lb;
        private System.Windows.Forms.Button OKButt;
        private System.Windows.Forms.Button CancelButt;
        private System.Windows.Forms.Label label;
        }
    }
