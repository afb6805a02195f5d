/*
 * Drives Form1 through its own menus and buttons and checks its fields, texts and images. xUnit
 * makes a new FormTests for each test, and so a new shown window, and disposes it afterwards.
 * Items walks the menu tree so that Choose can click any item by its res text. Tests that need a
 * game choose New first, while others set val and given directly, since Cell_Click needs only one
 * given cell to accept taps. Answer sets up the reply to the message box before the click that
 * opens it, because that click blocks until the box closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KidSudoku.Tests;

public class FormTests : IDisposable
{
    readonly Form1 form = new Form1();

    public FormTests() => form.Show();

    public void Dispose() => form.Dispose();

    /// <summary>
    /// Depth first, each item before its own children, so both languages list their texts in the
    /// same order.
    /// </summary>
    static IEnumerable<MenuItem> Items(Menu menu) => menu.MenuItems.Cast<MenuItem>().SelectMany(m => Items(m).Prepend(m));

    string[] Texts() => Items(form.Menu).Select(m => m.Text).ToArray();

    /// <summary>
    /// Clicks the first item with that text, on form unless another window is given.
    /// </summary>
    void Choose(string text, Form1 on = null) => Items((on ?? form).Menu).First(m => m.Text == text).PerformClick();

    /// <summary>
    /// The first given cell, so it is only meaningful once a game has given some.
    /// </summary>
    Button GivenCell => form.cells[Array.IndexOf(form.given, true)];

    /// <summary>
    /// A pixel near the middle of that cell's image, used to tell two picture sets apart.
    /// </summary>
    Color Pixel => ((Bitmap)GivenCell.Image).GetPixel(24, 24);

    // The box's own message loop runs the timer that answers it.
    static void Answer(DialogResult answer)
    {
        // The 100 ms delay gives the click time to open the box; disposing the timer in its first
        // tick makes it act once.
        Timer timer = new Timer { Interval = 100, Enabled = true };
        timer.Tick += delegate
        {
            timer.Dispose();
            Application.OpenForms.Cast<Form>().Last().DialogResult = answer;
        };
    }

    [Fact]
    public void StartShowsTheMenusAnEmptyBoardAndAsksForANewGame()
    {
        Assert.Equal(new[] { res.mnu_i_want_to, res.mnu_help }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        Assert.Equal(res.s_so_start_a_new_game, form.talk.Text);
        // Before any game no cell is given, so the tap is refused.
        form.cells[5].PerformClick();
        Assert.Equal(res.s_please_do_it, form.talk.Text);
        Assert.All(form.cells, c => Assert.Equal("", c.Text));
    }

    [Fact]
    public void NewGameEmptiesAsManyCellsAsTheLevelSays()
    {
        // The default level is 4, the same as easy.
        Choose(res.mnu_new);
        Assert.Equal(4, form.val.Count(v => v == 0));
        int[] first = (int[])form.val.Clone();
        // Each level is checked to leave the board alone until New, which then empties that many
        // cells.
        foreach (var (level, empty) in new[] { (res.mnu_normal, 6), (res.mnu_hard, 8), (res.mnu_easy, 4) })
        {
            int[] board = (int[])form.val.Clone();
            Choose(level);
            Assert.Equal(res.s_you_changed_the_level + " " + res.s_so_start_a_new_game, form.talk.Text);
            Assert.Equal(board, form.val);
            Choose(res.mnu_new);
            Assert.Equal(res.s_ok_lets_play, form.talk.Text);
            Assert.Equal(empty, form.val.Count(v => v == 0));
            Assert.Equal(form.val.Select(v => v > 0), form.given);
            // No filled cell clashes, so Fill's solution stays valid after emptying.
            Assert.All(Enumerable.Range(0, 16), i => Assert.False(form.val[i] > 0 && form.Clash(i)));
            Assert.NotEqual(form.cells[Array.IndexOf(form.val, 0)].BackColor, GivenCell.BackColor);
        }
        // Compares the last easy board with the first; both are random.
        Assert.NotEqual(first, form.val);
    }

    [Fact]
    public void TapsCycleTheSymbolsOfAnEmptyCell()
    {
        Choose(res.mnu_new);
        // A cell that is not given, so each tap goes through.
        Button cell = form.cells[Array.IndexOf(form.val, 0)];
        foreach (string symbol in new[] { "1", "2", "3", "4", "" })
        {
            cell.PerformClick();
            Assert.Equal(symbol, cell.Text);
        }
    }

    [Theory]
    [InlineData(3, true)]    // the same row only
    [InlineData(12, true)]   // the same column only
    [InlineData(5, true)]    // the same box only
    [InlineData(15, false)]  // none of them
    public void ASymbolStandingAgainSaysOoopsAndAGivenCellStays(int other, bool clash)
    {
        // One given cell is enough for Cell_Click to accept taps; tapping cell 0 once puts 1
        // there, the same symbol as other.
        form.val[other] = 1;
        form.given[other] = true;
        form.cells[0].PerformClick();
        Assert.Equal(clash ? res.s_oooops : "", form.talk.Text);
        form.cells[other].PerformClick();
        Assert.Equal(res.s_you_can_not_change_the_rules, form.talk.Text);
        Assert.Equal(1, form.val[other]);
    }

    [Fact]
    public void FillingTheBoardRightSaysWellDone()
    {
        // A full valid board with cell 0 empty: its row, column and box hold 2, 3 and 4, so the
        // first tap, 1, completes it.
        new[] { 0, 2, 3, 4, 3, 4, 1, 2, 2, 3, 4, 1, 4, 1, 2, 3 }.CopyTo(form.val, 0);
        for (int i = 1; i < 16; i++)
            form.given[i] = true;
        form.cells[0].PerformClick();
        Assert.Equal(res.s_well_done_my_child, form.talk.Text);
    }

    [Fact]
    public void ChangeGameShowsShapesImagesOrDigits()
    {
        Choose(res.mnu_new);
        // The digit of a given cell before switching games.
        string digit = GivenCell.Text;
        foreach (string game in new[] { res.mnu_shapes, res.mnu_images })
        {
            Choose(game);
            Assert.NotNull(GivenCell.Image);
            Assert.Equal("", GivenCell.Text);
        }
        Choose(res.mnu_numbers);
        Assert.Null(GivenCell.Image);
        Assert.Equal(digit, GivenCell.Text);
    }

    [Fact]
    public void DaddyAndMammyShowOtherPictures()
    {
        Choose(res.mnu_new);
        Choose(res.mnu_images);
        // The test expects the daddy and mammy pictures to differ at this pixel.
        Color daddy = Pixel;
        Choose(res.mnu_mammy);
        Assert.NotEqual(daddy, Pixel);
        Choose(res.mnu_daddy);
        Assert.Equal(daddy, Pixel);
    }

    [Fact]
    public void LoadBringsBackTheSavedBoardAfterARestart()
    {
        Choose(res.mnu_new);
        form.cells[Array.IndexOf(form.val, 0)].PerformClick();
        Choose(res.mnu_save);
        using Form1 again = new Form1();
        Choose(res.mnu_load, again);
        Assert.Equal(form.val, again.val);
        Assert.Equal(form.given, again.given);
        Assert.Equal(form.cells.Select(c => c.Text), again.cells.Select(c => c.Text));
        Assert.Equal(res.s_ok_lets_play, again.talk.Text);
    }

    [Fact]
    public void LoadWithNoSavedGameLeavesTheBoard()
    {
        // Removes any save so Load finds none.
        File.Delete(Path.Combine(Program.fpath, "game.txt"));
        Choose(res.mnu_new);
        int[] board = (int[])form.val.Clone();
        Choose(res.mnu_load);
        Assert.Equal(board, form.val);
        Assert.Equal(res.s_so_start_a_new_game, form.talk.Text);
    }

    [Fact]
    public void ChangeLanguageShowsEveryMenuTextAgainInIt()
    {
        string[] english = Texts();
        Choose("Deutsch");
        string[] german = Texts();
        // Compared index by index, only these three texts match, since Menus builds both in the
        // same order and the language names are fixed strings.
        Assert.Equal(new[] { "Normal", "English", "Deutsch" }, english.Where((t, i) => t == german[i]));
        Choose("English");
        // Switching back sets res.Culture again, so the same texts return.
        Assert.Equal(english, Texts());
    }

    [Fact]
    public void LearnHowToPlaySendsToDaddy()
    {
        Choose(res.mnu_learn_how_to_play);
        Assert.Equal(res.s_ask_daddy_for_help, form.talk.Text);
    }

    [Fact]
    public void KnowAboutYouSaysNameAndVersion()
    {
        Choose(res.mnu_know_about_you);
        Assert.StartsWith("KidSudoku 1.0.0", form.talk.Text);
    }

    [Fact]
    public void GoAwayClosesTheWindowOnYesOnly()
    {
        // Each answer is set up before the click that opens the box.
        Answer(DialogResult.No);
        Choose(res.mnu_go_away);
        Assert.False(form.IsDisposed);
        Answer(DialogResult.Yes);
        Choose(res.mnu_go_away);
        // Close on a shown, non-modal window disposes it.
        Assert.True(form.IsDisposed);
    }
}
