using System;
using System.Drawing;
using System.Windows.Forms;
using AlroVo;

namespace RangelogAnalyzer
{
    partial class RangelogAnalyzer
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ( components != null ))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RangelogAnalyzer));
            this.label1 = new System.Windows.Forms.Label();
            this.nudMinimumDelay = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.txtOut = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnAnalyze = new System.Windows.Forms.Button();
            ( (System.ComponentModel.ISupportInitialize)( this.nudMinimumDelay ) ).BeginInit();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(140, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Minimum delay to be shown:";
            //
            // nudMinimumDelay
            //
            this.nudMinimumDelay.DecimalPlaces = 2;
            this.nudMinimumDelay.Increment = new decimal(new int[]
                                                             {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 65536
                                                             });
            this.nudMinimumDelay.Location = new System.Drawing.Point(151, 13);
            this.nudMinimumDelay.Name = "nudMinimumDelay";
            this.nudMinimumDelay.Size = new System.Drawing.Size(58, 20);
            this.nudMinimumDelay.TabIndex = 1;
            this.nudMinimumDelay.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(215, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "(secs)";
            //
            // txtOut
            //
            this.txtOut.Anchor =
                ( (System.Windows.Forms.AnchorStyles)
                  ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
                        | System.Windows.Forms.AnchorStyles.Left )
                      | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.txtOut.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtOut.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular,
                                                       System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
            this.txtOut.Location = new System.Drawing.Point(17, 45);
            this.txtOut.Multiline = true;
            this.txtOut.Name = "txtOut";
            this.txtOut.ReadOnly = true;
            this.txtOut.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtOut.Size = new System.Drawing.Size(512, 464);
            this.txtOut.TabIndex = 3;
            //
            // btnSave
            //
            this.btnSave.Anchor =
                ( (System.Windows.Forms.AnchorStyles)
                  ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnSave.Enabled = false;
            this.btnSave.Location = new System.Drawing.Point(440, 10);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            //
            // btnAnalyze
            //
            this.btnAnalyze.Anchor =
                ( (System.Windows.Forms.AnchorStyles)
                  ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.btnAnalyze.Location = new System.Drawing.Point(350, 10);
            this.btnAnalyze.Name = "btnAnalyze";
            this.btnAnalyze.Size = new System.Drawing.Size(75, 23);
            this.btnAnalyze.TabIndex = 5;
            this.btnAnalyze.Text = "Analyze";
            this.btnAnalyze.UseVisualStyleBackColor = true;
            this.btnAnalyze.Click += new System.EventHandler(this.btnAnalyze_Click);
            //
            // RangelogAnalyzer
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(541, 521);
            this.Controls.Add(this.btnAnalyze);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtOut);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.nudMinimumDelay);
            this.Controls.Add(this.label1);
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject("$this.Icon") ) );
            this.MaximizeBox = false;
            this.Name = "RangelogAnalyzer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Rangelog Analyzer";
            ( (System.ComponentModel.ISupportInitialize)( this.nudMinimumDelay ) ).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label label1;
        private NumericUpDown nudMinimumDelay;
        private Label label2;
        private TextBox txtOut;
        private Button btnSave;
        private Button btnAnalyze;
    }
}
