/*
 * Checks that each wrapper control (Button, TextView, EditText, EditTextView, ImageView) copies
 * its properties onto the native UIKit view it places on a page, and turns native touches and text
 * input into its own events. Each test adds a control to the page from TestApp.Start and fetches
 * the native view with ViewTests.LastOnPage. It then changes wrapper properties or drives the
 * native view directly, and asserts on both sides. Test images are PNGs written into a fresh
 * temporary directory that each finally block deletes. The language test writes a Language.ini
 * beside the test binaries, then removes it and restores the previous language.
 */
using System;
using System.IO;
using System.Linq;
using CoreGraphics;
using SkiaSharp;
using UIKit;
using Xunit;

namespace Shared.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// Unpacks ARGB the way the controls' uint colours are laid out. For 0xFF112233 this gives
        /// red 0x11, green 0x22, blue 0x33 and alpha 0xFF; each byte cast keeps only the low 8 bits
        /// of its shift.
        /// </summary>
        static UIColor Argb(uint c) => UIColor.FromRGBA((byte)(c >> 16), (byte)(c >> 8), (byte)c, (byte)(c >> 24));

        /// <summary>
        /// A GUID in "N" form makes each test's directory unique, so tests writing files of the
        /// same name cannot collide.
        /// </summary>
        static string TempDir() => Path.Combine(Path.GetTempPath(), "viewtests-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ButtonOnPageShowsTextColoursAndTaps()
        {
            var page = TestApp.Start();
            var button = new Button { X = 10, Y = 10, Width = 120, Height = 40, Text = "OK", TextColor = 0xFF112233, BackgroundColor = 0xFF445566, TextSize = 20 };
            page.AddChidren(button);
            var ui = (UIButton)ViewTests.LastOnPage();
            var ups = 0;
            button.MouseUpEventHandler = (s, e) => ups++;

            // The point (20, 20) is inside the button, which spans 10–130 by 10–50; one tap must
            // raise exactly one MouseUp.
            TestApp.Tap(20, 20);
            Assert.Equal(1, ups);
            Assert.Equal("OK", ui.CurrentTitle);
            Assert.Equal(Argb(0xFF112233), ui.CurrentTitleColor);
            Assert.Equal(Argb(0xFF445566), ui.BackgroundColor);
            // Switching IsBold after the button is attached swaps the title font to the semibold
            // face while keeping the 20-point size.
            button.IsBold = true;
            Assert.Equal(("PingFangSC-Semibold", 20.0), (ui.TitleLabel.Font.Name, (double)ui.TitleLabel.Font.PointSize));
        }

        [Fact]
        public void ButtonSelectionSwitchesColoursAndImages()
        {
            var page = TestApp.Start();
            var dir = TempDir();
            try
            {
                // IsSelected is already true at construction, so the selected colours must be
                // showing as soon as the button is on the page.
                var button = new Button { Width = 100, Height = 40, BackgroundColor = 0xFF000010, SelectedBackgroundColor = 0xFF000020, TextColor = 0xFF0000AA, SelectedTextColor = 0xFF0000BB, IsSelected = true };
                page.AddChidren(button);
                var ui = (UIButton)ViewTests.LastOnPage();
                Assert.Equal(Argb(0xFF000020), ui.BackgroundColor);
                Assert.Equal(Argb(0xFF0000BB), ui.CurrentTitleColor);

                // While the button is selected, a new unselected text colour is stored but not
                // shown; it appears only after deselecting.
                button.TextColor = 0xFF0000CC;
                Assert.Equal(Argb(0xFF0000BB), ui.CurrentTitleColor);
                button.IsSelected = false;
                Assert.Equal(Argb(0xFF000010), ui.BackgroundColor);
                Assert.Equal(Argb(0xFF0000CC), ui.CurrentTitleColor);

                // Each image has a distinct width (11, 12, 13), which is how the asserts tell
                // which one is shown. The unselected image shows first because the button is
                // unselected at this point.
                button.SelectedImagePath = ViewTests.WritePng(dir, "sel.png", 11, 11, SKColors.Red);
                button.UnSelectedImagePath = ViewTests.WritePng(dir, "unsel.png", 12, 12, SKColors.Blue);
                Assert.Equal(12, (double)ui.CurrentBackgroundImage.Size.Width);
                button.IsSelected = true;
                Assert.Equal(11, (double)ui.CurrentBackgroundImage.Size.Width);
                // Image bytes set while selected leave the selected image visible; after
                // deselecting, the bytes image (13) is what shows.
                button.ImageBytes = File.ReadAllBytes(ViewTests.WritePng(dir, "bytes.png", 13, 13, SKColors.Green));
                Assert.Equal(11, (double)ui.CurrentBackgroundImage.Size.Width);
                button.IsSelected = false;
                Assert.Equal(13, (double)ui.CurrentBackgroundImage.Size.Width);
                Assert.Equal(Argb(0xFF0000CC), ui.CurrentTitleColor);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TextIdsComeFromTheCurrentLanguage()
        {
            TestApp.Start();
            var ini = Path.Combine(AppContext.BaseDirectory, "Language.ini");
            var language = Language.CurrentLanguage;
            // The file uses one section per language with id=text lines. Id 1 exists only under
            // English, and id 12 exists in both languages.
            File.WriteAllLines(ini, new[] { "[Chinese]", "12=打开", "[English]", "1=Hello", "12=Turn on" });
            try
            {
                Language.CurrentLanguage = "English";
                Language.UpdateLanguage();
                // Each control resolves its TextID against the language loaded by UpdateLanguage
                // at the moment the id is set.
                var button = new Button { TextID = 12 };
                var text = new TextView { TextID = 1 };
                var edit = new EditText { TextID = 12 };
                Assert.Equal(("Turn on", "Hello", "Turn on"), (button.Text, text.Text, edit.Text));

                // An id missing from the current language yields an empty string, not the previous
                // text.
                button.TextID = 99;
                Assert.Equal("", button.Text);
                // Only CurrentLanguage changes here, without UpdateLanguage, yet the next TextID
                // lookup already reads the Chinese entry.
                Language.CurrentLanguage = "Chinese";
                text.TextID = 12;
                Assert.Equal("打开", text.Text);
            }
            finally
            {
                // Removing the file and reloading the saved language keeps other tests from seeing
                // these entries.
                File.Delete(ini);
                Language.CurrentLanguage = language;
                Language.UpdateLanguage();
            }
        }

        [Fact]
        public void TextViewOnPageShowsTextAndTaps()
        {
            var page = TestApp.Start();
            var text = new TextView { X = 10, Y = 100, Width = 150, Height = 30, Text = "Hi", TextColor = 0xFF102030, TextSize = 14 };
            page.AddChidren(text);
            var label = (UILabel)ViewTests.LastOnPage();
            var ups = 0;
            text.MouseUpEventHandler = (s, e) => ups++;

            Assert.Equal("Hi", label.Text);
            Assert.Equal(Argb(0xFF102030), label.TextColor);
            Assert.Equal(14, (double)label.Font.PointSize);
            text.Text = "Bye";
            Assert.Equal("Bye", label.Text);
            // IsMoreLines maps to a Lines value of 0, which UILabel treats as no line limit.
            text.IsMoreLines = true;
            Assert.Equal(0, (long)label.Lines);
            // The point (20, 110) is inside the label, which spans 10–160 by 100–130.
            TestApp.Tap(20, 110);
            Assert.Equal(1, ups);
        }

        [Fact]
        public void EditTextTypingFocusReturnAndDelete()
        {
            var page = TestApp.Start();
            var edit = new EditText { X = 10, Y = 200, Width = 200, Height = 40 };
            page.AddChidren(edit);
            var field = (UITextField)ViewTests.LastOnPage();
            var log = "";
            edit.TextChangeEventHandler = (v, t) => log += $"text {t} ";
            edit.FoucsChanged = (v, e) => log += $"focus {e.Focus} ";
            edit.KeyEventAction = (v, k) => log += $"key {k} ";
            edit.EditorEnterAction = v => log += "enter";

            // Tapping the field focuses it and makes it EditText.Instance, the edit that currently
            // has focus.
            TestApp.Tap(50, 220);
            Assert.True(edit.Foucs);
            Assert.Same(edit, EditText.Instance);
            // Each insert or delete raises a text change carrying the whole text ("a", "ab", "a").
            // The delete also raises the key "Del", and the return key drops focus before
            // EditorEnterAction runs, as the expected log order shows.
            field.InsertText("a");
            field.InsertText("b");
            field.DeleteBackward();
            field.ReturnKey();
            Assert.Equal("focus True text a text ab text a key Del focus False enter", log);
            Assert.Equal("a", edit.Text);
            Assert.False(edit.Foucs);
        }

        [Fact]
        public void EditTextPlaceholderSecureKeyboardAndSelection()
        {
            var page = TestApp.Start();
            var dir = TempDir();
            try
            {
                // All the options are set before attaching, so the native field must pick each of
                // them up when it is created.
                var edit = new EditText { PlaceholderText = "Name", SecureTextEntry = true, IsNumberKeyboardType = true, BackgroundColor = 0xFF000001, SelectedBackgroundColor = 0xFF000002, IsSelected = true };
                page.AddChidren(edit);
                var field = (UITextField)ViewTests.LastOnPage();
                Assert.Equal("Name", field.Placeholder);
                Assert.True(field.SecureTextEntry);
                Assert.Equal(UIKeyboardType.NumberPad, field.KeyboardType);
                edit.IsNumberKeyboardType = false;
                Assert.Equal(UIKeyboardType.Default, field.KeyboardType);

                Assert.Equal(Argb(0xFF000002), field.BackgroundColor);
                edit.IsSelected = false;
                Assert.Equal(Argb(0xFF000001), field.BackgroundColor);
                // With a selected image set, selecting the field replaces its background with that
                // image, identified by its width of 9.
                edit.SelectedImagePath = ViewTests.WritePng(dir, "sel.png", 9, 9, SKColors.Red);
                edit.IsSelected = true;
                Assert.Equal(9, (double)field.Background.Size.Width);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void EditTextViewTypingTogglesPlaceholderAndFocus()
        {
            var page = TestApp.Start();
            var edit = new EditTextView { X = 10, Y = 300, Width = 200, Height = 100, PlaceholderText = "Notes" };
            page.AddChidren(edit);
            var textView = (UITextView)ViewTests.LastOnPage();
            // The placeholder is a label laid over the text view; Single also asserts that there
            // is exactly one such label.
            var placeholder = textView.Subviews.OfType<UILabel>().Single();
            var log = "";
            edit.TextChangeEventHandler = (v, t) => log += $"text {t.Replace("\n", "|")} ";
            edit.FoucsChanged = (v, e) => log += $"focus {e.Focus} ";
            edit.KeyEventAction = (v, k) => log += $"key {k} ";

            Assert.Equal("Notes", placeholder.Text);
            Assert.False(placeholder.Hidden);
            TestApp.Tap(50, 320);
            Assert.Same(edit, EditTextView.Instance);
            // Inserting "a\nb" in a single call raises one text change; the log writes newlines as
            // "|" so the expected string stays on one line.
            textView.InsertText("a\nb");
            Assert.True(placeholder.Hidden);
            Assert.Equal("a\nb", edit.Text);
            // Three deletes go "a\n" to "a" to "", and each raises a text change and a "Del" key.
            // The placeholder returns only once the text is empty.
            textView.DeleteBackward();
            textView.DeleteBackward();
            textView.DeleteBackward();
            Assert.False(placeholder.Hidden);
            edit.HideSoftInput();
            Assert.Equal("focus True text a|b text a| key Del text a key Del text  key Del focus False ", log);
            // Setting Text from code also hides or shows the placeholder; the log is not checked
            // after this point.
            edit.Text = "set";
            Assert.True(placeholder.Hidden);
            edit.Text = "";
            Assert.False(placeholder.Hidden);
        }

        [Fact]
        public void EditTextViewReturnRaisesEditorEnterAndKeepsTheNewline()
        {
            var page = TestApp.Start();
            var edit = new EditTextView { X = 10, Y = 300, Width = 200, Height = 100 };
            page.AddChidren(edit);
            var textView = (UITextView)ViewTests.LastOnPage();
            View entered = null;
            edit.EditorEnterAction = v => entered = v;

            TestApp.Tap(50, 320);
            // EditorEnterAction fires only for the newline, and unlike EditText's return key, the
            // newline stays in the text.
            textView.InsertText("a");
            Assert.Null(entered);
            textView.InsertText("\n");
            Assert.Same(edit, entered);
            Assert.Equal("a\n", edit.Text);
        }

        [Fact]
        public void ImageViewShowsPathOrBytesBeforeAndAfterAttaching()
        {
            var page = TestApp.Start();
            var dir = TempDir();
            try
            {
                var first = ViewTests.WritePng(dir, "a.png", 10, 10, SKColors.Red);
                var image = new ImageView { Width = 50, Height = 50, ImagePath = first };
                page.AddChidren(image);
                // The image is shown as the background image of a native button, which is also
                // what carries the tap.
                var ui = (UIButton)ViewTests.LastOnPage();
                var ups = 0;
                image.MouseUpEventHandler = (s, e) => ups++;
                Assert.Equal(10, (double)ui.CurrentBackgroundImage.Size.Width);
                Assert.Equal(first, image.ImagePath);

                image.ImagePath = ViewTests.WritePng(dir, "b.png", 20, 20, SKColors.Blue);
                Assert.Equal(20, (double)ui.CurrentBackgroundImage.Size.Width);
                // A path to a file that does not exist clears the image instead of keeping the
                // previous one.
                image.ImagePath = Path.Combine(dir, "missing.png");
                Assert.Null(ui.CurrentBackgroundImage);
                var bytes = File.ReadAllBytes(ViewTests.WritePng(dir, "c.png", 30, 30, SKColors.Green));
                image.ImageBytes = bytes;
                Assert.Equal(30, (double)ui.CurrentBackgroundImage.Size.Width);
                image.ImageBytes = new byte[] { 1, 2, 3, 4 };   // no image: none shown
                Assert.Null(ui.CurrentBackgroundImage);
                TestApp.Tap(25, 25);
                Assert.Equal(1, ups);

                // Bytes set before the view is attached are still shown once it is added.
                var fromBytes = new ImageView { X = 100, Width = 50, Height = 50, ImageBytes = bytes };
                page.AddChidren(fromBytes);
                Assert.Equal(30, (double)((UIButton)ViewTests.LastOnPage()).CurrentBackgroundImage.Size.Width);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
