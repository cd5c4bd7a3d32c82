/*
 * Builds and shows a modal, borderless 720x500 dialog that asks for a password before offering a
 * yes/no choice. It returns 1 only when the typed text matches one of two decrypted stored
 * passwords and the yes button is then clicked; every other path returns 0. LBLText fills a
 * read-only message area, and DAText and NEText label the yes and no buttons. The event lambdas
 * share the local odluka, which is read only after the modal ShowDialog returns.
 */
using System.Windows.Forms;
using System.Drawing;

namespace ZendeRio
{
    public static class PromptDel
    {
        public static int ShowDialog(string LBLText, string DAText, string NEText)
        {
            Form promptdel = new Form();
            promptdel.MinimumSize = new System.Drawing.Size(720, 500);
            promptdel.MinimumSize = new System.Drawing.Size(720, 500);
            // Equal minimum and maximum sizes fix the dialog at 720x500, so the absolute positions
            // given below stay valid.
            promptdel.MaximumSize = new System.Drawing.Size(720, 500);
            promptdel.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            promptdel.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;

            //-----ZAGLAVLJE
            Panel h = new Panel();
            h.Size = new System.Drawing.Size(710, 55);
            h.BackColor = Color.Black;
            h.ForeColor = Color.White;
            h.Dock = System.Windows.Forms.DockStyle.Top;
            h.TabIndex = 10;
            h.TabStop = false;
            Label l = new Label { Text = "Pitanje?" };
            l.Font = new System.Drawing.Font("Microsoft Sans Serif", 25.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            l.Location = new System.Drawing.Point(5, 5);
            l.Size = new System.Drawing.Size(500, 45);
            l.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            l.TabIndex = 11;
            l.TabStop = false;
            h.Controls.Add(l);
            //-----ZAGLAVLJE

            //-----LOZINKA
            TextBox Lozinka = new TextBox();
            Lozinka.Font = new Font("Microsoft Sans Serif", 43.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            Lozinka.Location = new Point(5, 61);
            Lozinka.ReadOnly = false;
            Lozinka.Size = new Size(210, 40);
            // Entry is limited to 10 characters, and the asterisk mask hides what is typed.
            Lozinka.MaxLength = 10;
            Lozinka.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            Lozinka.Multiline = false;
            Lozinka.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            Lozinka.Dock = System.Windows.Forms.DockStyle.None;
            Lozinka.TabIndex = 0;
            Lozinka.TabStop = true;
            Lozinka.PasswordChar = '*';
            Button btnPotvrda = new Button { Text = "Potvrdi" };
            btnPotvrda.Location = new System.Drawing.Point(205, 60);
            btnPotvrda.Size = new System.Drawing.Size(495, 75);
            btnPotvrda.TabIndex = 0;
            btnPotvrda.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnPotvrda.Dock = System.Windows.Forms.DockStyle.None;
            btnPotvrda.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            btnPotvrda.Image = global::ZendeRio.Properties.Resources.User64;
            btnPotvrda.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnPotvrda.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            btnPotvrda.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnPotvrda.Enabled = true;
            btnPotvrda.TabIndex = 1;
            btnPotvrda.TabStop = true;
            //-----LOZINKA

            //-----INFO EL.
            TextBox Info = new TextBox { Text = LBLText };
            Info.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            Info.Location = new System.Drawing.Point(5, 170);
            Info.ReadOnly = true;
            Info.Size = new System.Drawing.Size(710, 185);
            Info.Multiline = true;
            Info.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            Info.Dock = System.Windows.Forms.DockStyle.None;
            Info.TabIndex = 2;
            Info.TabStop = false;
            Info.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            //-----INFO EL. 

            //-----NAVIGACIONA DUGMADI
            Button btnDA = new Button { Text = DAText };
            btnDA.Location = new System.Drawing.Point(171, 161);
            btnDA.Size = new System.Drawing.Size(107, 75);
            btnDA.TabIndex = 0;
            btnDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnDA.Dock = System.Windows.Forms.DockStyle.Bottom;
            btnDA.Image = global::ZendeRio.Properties.Resources.Accept64;
            btnDA.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnDA.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            btnDA.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // The yes button starts disabled and only the confirm handler's success branch enables
            // it, so a result of 1 always needs a correct password first.
            btnDA.Enabled = false;
            btnDA.TabIndex = 3;
            btnDA.TabStop = true;
            Button btnNE = new Button { Text = NEText };
            btnNE.Location = new System.Drawing.Point(171, 268);
            btnNE.Size = new System.Drawing.Size(107, 75);
            btnNE.TabIndex = 1;
            btnNE.Font = new System.Drawing.Font("Microsoft Sans Serif", 35.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnNE.Dock = System.Windows.Forms.DockStyle.Bottom;
            btnNE.Image = global::ZendeRio.Properties.Resources.Cancel64;
            btnNE.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnNE.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            btnNE.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            btnNE.TabIndex = 4;
            btnNE.TabStop = true;
            //-----NAVIGACIONA DUGMADI


            //NAJBITNIJE ///-- RETURN VALUE --/// DDDDD
            int odluka = 0;
            //submit na enter unutar dialoga
            Lozinka.KeyDown +=
                (sender, e) =>
                {
                    // Keys.Enter and Keys.Return share one value, so either test matches the same
                    // key. Enter does not submit directly: it moves focus to the confirm button,
                    // and a second Enter presses that focused button.
                    if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
                    {
                        if(Lozinka.Text != "")
                        {
                            btnPotvrda.Focus();
                        } else
                        {
                            // An empty password shows a stop message and puts focus back in the
                            // box instead of moving on.
                            MSG.ShowDialog("Lozinka ne može biti prazna!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                            Lozinka.Focus();
                        }
                        return;
                    }
                };
            Lozinka.MouseUp +=
                 (sender, e) =>
                 {
                     // Opens the on-screen keyboard when the box is clicked or tapped. The IsOpen
                     // check keeps a second keyboard from being opened.
                     if (!(OnScreenKeyboard.IsOpen()))
                         OnScreenKeyboard.Show();
                     return;
                 };
            btnPotvrda.Click += 
                (sender, e) => {
                    // Both stored values are decrypted with Prijava.CryptPass on every click, and
                    // a match with either one passes.
                    if (Lozinka.Text != StringCipher.Decrypt(Prijava.ADM, Prijava.CryptPass) 
                    && Lozinka.Text != StringCipher.Decrypt(Prijava.ADS, Prijava.CryptPass))
                    {
                        // A wrong password gives no retry: the message is shown and the dialog
                        // closes with 0.
                        MSG.ShowDialog("Lozinka nije ispravna!", Properties.Resources.nobc, Color.DarkRed, Properties.Resources.Stop64, "Stop!");
                        odluka = 0;
                        promptdel.Close();
                        return;
                    }
                    else
                    {
                        // After a correct password, the box and the confirm button are locked so
                        // the check cannot be repeated, and focus moves to yes.
                        Lozinka.Enabled = false;
                        btnPotvrda.Enabled = false;
                        btnDA.Enabled = true;
                        btnDA.Focus();
                    }
                    return;
                };
            btnDA.Click +=
                (sender, e) => {
                    // Yes is the only path that sets the result to 1.
                    odluka = 1;
                    promptdel.Close();
                    return;
                };
            btnNE.Click +=
                (sender, e) => {
                    odluka = 0;
                    promptdel.Close();
                    return;
                }
            //NAJBITNIJE ///-- RETURN VALUE --/// DDDDD
            ;

            // The order of adding matters for docking. h docks to the top, and btnNE, added after
            // btnDA, claims the bottom edge first, so btnDA sits just above it. Docking overrides
            // the Location values set on these controls.
            promptdel.Controls.Add(h);
            promptdel.Controls.Add(Lozinka);
            promptdel.Controls.Add(btnPotvrda);
            promptdel.Controls.Add(btnDA);
            promptdel.Controls.Add(btnNE);
            promptdel.Controls.Add(Info);
            // Blocks until a handler calls Close. Closing a form shown modally hides it rather
            // than disposing it, so Dispose is called explicitly afterwards.
            promptdel.ShowDialog();
            promptdel.Dispose();

            // The value captured and set by the handlers, either 1 or 0.
            return odluka;
        }

    }
}
