/*
 * Runs a 4 x 4 picture sudoku for a child in one window. A new game fills val with a random
 * solution by backtracking in Fill, empties some cells and marks the rest in given. Taps then
 * cycle the symbol of a free cell, and the talk line answers. val and given are the shared state:
 * after each change to them Draw repaints the buttons, and Save and Load write and read both to
 * one text file under Program.fpath. The menus set fields and call these steps, and are built
 * again when the language changes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace KidSudoku
{
    // The main window and the game: a 4 x 4 board of cell buttons, the talk line under it and the menus.
    public class Form1 : Form
    {
        /// <summary>
        /// Index i holds row i / 4 and column i % 4, the order used by val, given, Clash and the
        /// save file.
        /// </summary>
        internal Button[] cells = new Button[16];
        internal Label talk = new Label();
        internal int[] val = new int[16]; // 0 is an empty cell, 1 to 4 the symbols
        /// <summary>
        /// True for the cells a game starts with, which Cell_Click refuses to change; while none is
        /// true no game has begun, so taps only ask for one.
        /// </summary>
        internal bool[] given = new bool[16];
        /// <summary>
        /// Read only by New_Click, so a changed level waits for the next new game.
        /// </summary>
        int level = 4; // cells that a new game empties
        int game; // 0 numbers, 1 shapes, 2 images
        /// <summary>
        /// Folder under Program.fpath whose 1.png to 4.png Draw shows in the images game.
        /// </summary>
        string pictures = "daddy";
        Random rnd = new Random();

        /// <summary>
        /// The one file that Save_Click writes and Load_Click reads.
        /// </summary>
        static string SaveFile => Path.Combine(Program.fpath, "game.txt");

        public Form1()
        {
            ClientSize = new Size(240, 280);
            for (int i = 0; i < 16; i++)
            {
                int r = i / 4, c = i % 4;
                Button cell = cells[i] = new Button();
                // Each pair of columns and rows gets 8 extra pixels so the 2 x 2 boxes stand
                // apart: column 2 starts at 8 + 104 + 8 = 120, and column 3 ends at 172 + 50 =
                // 222, inside the 240 wide client.
                cell.Bounds = new Rectangle(8 + c * 52 + c / 2 * 8, 8 + r * 52 + r / 2 * 8, 50, 50);
                cell.Font = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
                cell.Click += Cell_Click;
                Controls.Add(cell);
            }
            talk.Bounds = new Rectangle(8, 232, 224, 40);
            Controls.Add(talk);

            // val is all 0 and the game is numbers here, so Draw shows an empty board.
            Menus();
            Draw();
            talk.Text = res.s_so_start_a_new_game;
        }

        // Made anew in the language of res.Culture when the language changes.
        void Menus()
        {
            // Each MainMenu replaces the last one, and the texts are read from res at this moment,
            // which is why Language calls this again.
            Menu = new MainMenu(new MenuItem[] {
                new MenuItem(res.mnu_i_want_to, new MenuItem[] {
                    new MenuItem(res.mnu_new, New_Click),
                    new MenuItem(res.mnu_load, Load_Click),
                    new MenuItem(res.mnu_save, Save_Click),
                    new MenuItem(res.mnu_change_level, new MenuItem[] {
                        new MenuItem(res.mnu_easy, delegate { Level(4); }),
                        new MenuItem(res.mnu_normal, delegate { Level(6); }),
                        new MenuItem(res.mnu_hard, delegate { Level(8); }) }),
                    new MenuItem(res.mnu_change_game, new MenuItem[] {
                        new MenuItem(res.mnu_numbers, delegate { game = 0; Draw(); }),
                        new MenuItem(res.mnu_shapes, delegate { game = 1; Draw(); }),
                        new MenuItem(res.mnu_images, delegate { game = 2; Draw(); }) }),
                    new MenuItem(res.mnu_change_pictures_to, new MenuItem[] {
                        new MenuItem(res.mnu_daddy, delegate { pictures = "daddy"; Draw(); }),
                        new MenuItem(res.mnu_mammy, delegate { pictures = "mammy"; Draw(); }) }),
                    new MenuItem(res.mnu_change_language, new MenuItem[] {
                        new MenuItem("English", delegate { Language("en"); }),
                        new MenuItem("Deutsch", delegate { Language("de"); }) }),
                    new MenuItem(res.mnu_go_away, GoAway_Click) }),
                new MenuItem(res.mnu_help, new MenuItem[] {
                    new MenuItem(res.mnu_learn_how_to_play, delegate { talk.Text = res.s_ask_daddy_for_help; }),
                    new MenuItem(res.mnu_know_about_you, delegate { talk.Text = Application.ProductName + " " + Application.ProductVersion; }) }) });
        }

        void Language(string name)
        {
            // Only the menus are rebuilt; the talk line keeps its text.
            res.Culture = new CultureInfo(name);
            Menus();
        }

        // True when the symbol of cell i stands again in its row, column or 2 x 2 box.
        internal bool Clash(int i)
        {
            // Box test example: for i = 0 and j = 5, 5 / 8 == 0 / 8 and 5 % 4 / 2 == 0, so both
            // lie in the top left box, while j = 15 shares no row, column or box. Empty cells hold
            // 0 and so clash with each other, which is why callers check val > 0 first.
            for (int j = 0; j < 16; j++)
                if (j != i && val[j] == val[i] && (j / 4 == i / 4 || j % 4 == i % 4 || (j / 8 == i / 8 && j % 4 / 2 == i % 4 / 2)))
                    return true;
            return false;
        }

        // Fills the cells from i on with a random solution; the cells after i must be empty.
        bool Fill(int i)
        {
            if (i == 16)
                return true;
            // The four symbols come in a fresh random order on each call, so each new game gets
            // its own solution.
            foreach (int v in new int[] { 1, 2, 3, 4 }.OrderBy(x => rnd.Next()))
            {
                val[i] = v;
                // Cells after i are still 0 and val[i] is 1 to 4, so Clash only meets the cells
                // already placed.
                if (!Clash(i) && Fill(i + 1))
                    return true;
            }
            // Undoes the last try so that, when the search backs up, the caller again finds every
            // cell after its own empty.
            val[i] = 0;
            return false;
        }

        void Draw()
        {
            // Slot 0 stays null, so an empty cell, and every cell in the numbers game, gets no
            // image.
            Image[] symbols = new Image[5];
            for (int v = 1; v < 5 && game > 0; v++)
                symbols[v] = game == 1 ? Shape(v) : new Bitmap(Path.Combine(Program.fpath, pictures, v + ".png"));
            for (int i = 0; i < 16; i++)
            {
                cells[i].BackColor = given[i] ? Color.LightGray : Color.White;
                cells[i].Text = game == 0 && val[i] > 0 ? val[i].ToString() : "";
                cells[i].Image = symbols[val[i]];
            }
        }

        static Image Shape(int v)
        {
            Bitmap bmp = new Bitmap(40, 40);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // 1 is a red circle, 2 a blue square, 3 a green triangle and any other value an
                // orange diamond.
                if (v == 1)
                    g.FillEllipse(Brushes.Red, 4, 4, 32, 32);
                else if (v == 2)
                    g.FillRectangle(Brushes.Blue, 4, 4, 32, 32);
                else if (v == 3)
                    g.FillPolygon(Brushes.Green, new Point[] { new Point(20, 4), new Point(36, 36), new Point(4, 36) });
                else
                    g.FillPolygon(Brushes.Orange, new Point[] { new Point(20, 2), new Point(38, 20), new Point(20, 38), new Point(2, 20) });
            }
            return bmp;
        }

        void Cell_Click(object sender, EventArgs e)
        {
            // The button's index is also its index into val and given.
            int i = Array.IndexOf(cells, sender);
            if (!given.Contains(true))
                talk.Text = res.s_please_do_it;
            else if (given[i])
                talk.Text = res.s_you_can_not_change_the_rules;
            else
            {
                // Steps the cell 0 to 1 to 2 to 3 to 4 and back to 0, so a fifth tap empties it.
                val[i] = (val[i] + 1) % 5;
                Draw();
                // A clash of the new symbol wins; else a full board with no clash earns praise;
                // else the line is cleared. The val > 0 test keeps an emptied cell from clashing
                // with other empty ones.
                talk.Text = val[i] > 0 && Clash(i) ? res.s_oooops
                    : Enumerable.Range(0, 16).All(j => val[j] > 0 && !Clash(j)) ? res.s_well_done_my_child : "";
            }
        }

        void New_Click(object sender, EventArgs e)
        {
            // Fill needs every cell after its start empty, so the board is cleared first.
            Array.Clear(val, 0, 16);
            Fill(0);
            // A shuffled list of indexes cut to level entries picks that many distinct cells, so
            // easy leaves 12 given.
            foreach (int i in Enumerable.Range(0, 16).OrderBy(x => rnd.Next()).Take(level))
                val[i] = 0;
            // The cells still filled become the given ones, which Draw shows grey.
            for (int i = 0; i < 16; i++)
                given[i] = val[i] > 0;
            Draw();
            talk.Text = res.s_ok_lets_play;
        }

        void Level(int empty)
        {
            // Only stored; the board stays until the next new game uses it.
            level = empty;
            talk.Text = res.s_you_changed_the_level + " " + res.s_so_start_a_new_game;
        }

        // Writes the 16 symbols, a given cell's as a negative number.
        void Save_Click(object sender, EventArgs e)
        {
            // Example: a given 3 is written as -3, a tapped 2 as 2 and an empty cell as 0, sixteen
            // numbers split by spaces.
            File.WriteAllText(SaveFile, string.Join(" ", Enumerable.Range(0, 16).Select(i => given[i] ? -val[i] : val[i])));
        }

        void Load_Click(object sender, EventArgs e)
        {
            if (!File.Exists(SaveFile))
            {
                // With no file the board is left as it is.
                talk.Text = res.s_so_start_a_new_game;
                return;
            }
            int[] saved = File.ReadAllText(SaveFile).Split(' ').Select(int.Parse).ToArray();
            for (int i = 0; i < 16; i++)
            {
                // Abs brings back the symbol and the sign the given flag; a 0 loads as an empty,
                // free cell.
                val[i] = Math.Abs(saved[i]);
                given[i] = saved[i] < 0;
            }
            Draw();
            talk.Text = res.s_ok_lets_play;
        }

        void GoAway_Click(object sender, EventArgs e)
        {
            // Close only on Yes; No leaves the game as it was.
            if (MessageBox.Show(res.s_do_you_want_to_turn_off_the_phone, Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
                Close();
        }
    }
}
