/*
 * Builds a borderless 720 by 500 modal dialog at run time, shows it and waits until it closes. The
 * dialog has a black header with a fixed title, a read-only multiline box showing the question
 * text, and two large image buttons stacked at the bottom. Each button's click handler stores the
 * choice in a captured local and closes the form. The method then disposes the form and returns
 * that local: 1 for the first button and 0 for anything else.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZendeRio
{
    public static class Prompt
    {
        public static int ShowDialog(string LBLText, string DAText, string NEText)
        {
            Form prompt = new Form();
            // Equal minimum and maximum sizes pin the dialog at 720 by 500; with no border the
            // user can neither resize nor drag it.
            prompt.MinimumSize = new System.Drawing.Size(720, 500);
            prompt.MaximumSize = new System.Drawing.Size(720, 500);
            prompt.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            prompt.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            //-----ZAGLAVLJE
            Panel h = new Panel();
            h.Size = new System.Drawing.Size(710, 55);
            h.BackColor = Color.Black;
            h.ForeColor = Color.White;
            h.Dock = System.Windows.Forms.DockStyle.Top;
            Label l = new Label { Text = "Pitanje?" };
            l.Font = new System.Drawing.Font("Microsoft Sans Serif", 25.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            l.Location = new System.Drawing.Point(5, 5);
            l.Size = new System.Drawing.Size(500, 45);
            l.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            h.Controls.Add(l);
            //-----ZAGLAVLJE

            //-----INFO EL.
            TextBox Info = new TextBox { Text = LBLText };
            Info.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Info.Location = new System.Drawing.Point(5, 60);
            Info.ReadOnly = true;
            Info.Size = new System.Drawing.Size(710, 285);
            Info.Multiline = true;
            Info.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // Without a tab stop the read-only box is skipped by Tab, so keyboard focus moves
            // between the buttons.
            Info.TabStop = false;
            Info.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            //-----INFO EL.

            //-----NAVIGACIONA DUGMADI
            Button btnDA = new Button { Text = DAText };
            btnDA.Size = new System.Drawing.Size(107, 75);
            btnDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnDA.Dock = System.Windows.Forms.DockStyle.Bottom;
            btnDA.Image = global::ZendeRio.Properties.Resources.Accept64;
            btnDA.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnDA.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            btnDA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnDA.TabIndex = 0;
            Button btnNE = new Button { Text = NEText };
            btnNE.Size = new System.Drawing.Size(107, 75);
            btnNE.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // Both buttons dock to the bottom. btnNE is added to the form after btnDA, so it is
            // docked first and takes the lowest 75-pixel strip, with btnDA just above it.
            btnNE.Dock = System.Windows.Forms.DockStyle.Bottom;
            btnNE.Image = global::ZendeRio.Properties.Resources.Cancel64;
            btnNE.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnNE.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            btnNE.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNE.TabIndex = 1;
            //-----NAVIGACIONA DUGMADI

            //NAJBITNIJE ///-- RETURN VALUE --///
            int odluka = 0;
            btnDA.Click += (sender, e) => { odluka = 1; prompt.Close(); };
            btnNE.Click += (sender, e) => { odluka = 0; prompt.Close(); };

            prompt.Controls.Add(h);
            prompt.Controls.Add(btnDA);
            prompt.Controls.Add(btnNE);
            prompt.Controls.Add(Info);
            prompt.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so its window and child
            // controls are released here explicitly.
            prompt.Dispose();

            // odluka starts at 0, so closing the dialog any way other than the first button, for
            // example with Alt+F4, also returns 0.
            return odluka;
        }
    }
}
