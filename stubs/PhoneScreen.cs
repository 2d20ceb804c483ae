// The Phone stand-in's screen and input: the page on top printed as text, and the person's touches,
// keys and answers, found by the text or image name they show. Tests drive the Phone through the same
// calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;
using Xamarin.Forms;

namespace Stubs
{
    public partial class Phone
    {
        private class ShownView
        {
            public VisualElement View;
            public string Text;
            public Matrix3x2 ToPage;
        }

        /// <summary>
        /// The page on top as text, with a pending alert and what appeared since the last call.
        /// </summary>
        public string Screen()
        {
            var text = Invoke(() =>
            {
                var page = TopPage;
                var builder = new StringBuilder();
                builder.AppendLine("=== " + (page == null ? "(пусто)" : page.GetType().Name) + " ===");
                if (page != null)
                {
                    foreach (var shown in Visible(page))
                    {
                        builder.AppendLine("  " + shown.Text);
                    }
                }
                if (page != null && Scrollable(page))
                {
                    builder.AppendLine("  (ниже есть ещё: scroll)");
                }
                if (OpenPicker is Picker picker)
                {
                    builder.AppendLine("  выбор: " + string.Join(" | ", picker.Items));
                }
                if (Alert != null)
                {
                    builder.AppendLine("! " + Alert.Title + ": " + Alert.Message + " [" + Alert.Accept + "]" + (Alert.Cancel == null ? "" : " [" + Alert.Cancel + "]"));
                }
                return builder.ToString();
            });
            foreach (var news in TakeNews())
            {
                text += "* " + news + Environment.NewLine;
            }
            return text;
        }

        public bool Tap(string text, int index = 1)
        {
            return Invoke(() =>
            {
                var target = Find(text, index);
                if (target == null)
                {
                    return false;
                }
                var center = Vector2.Transform(new Vector2((float)target.View.Width / 2, (float)target.View.Height / 2), target.ToPage);
                return Touch(TopPage, Matrix3x2.Identity, center, true);
            });
        }

        /// <summary>
        /// Focuses the entry (found by placeholder or text) and types the text a character at a
        /// time, as a keyboard does.
        /// </summary>
        public bool Type(string entryName, string text)
        {
            var entry = Invoke(() => Find(entryName, 1, v => v is Entry)?.View as Entry);
            if (entry == null || !Invoke(() => Usable(entry)))
            {
                return false;
            }
            Invoke(() => entry.Focus());
            foreach (var c in text)
            {
                Invoke(() =>
                {
                    if (entry.MaxLength < 0 || (entry.Text ?? "").Length < entry.MaxLength)
                    {
                        // Each character is added at the end of the text, wherever the cursor is,
                        // while an Android keyboard inserts at the cursor and replaces any
                        // selected text.
                        entry.Text = (entry.Text ?? "") + c;
                    }
                });
            }
            return true;
        }

        /// <summary>
        /// Deletes the entry's text a character at a time, as the backspace key does.
        /// </summary>
        public bool Clear(string entryName)
        {
            var entry = Invoke(() => Find(entryName, 1, v => v is Entry)?.View as Entry);
            if (entry == null || !Invoke(() => Usable(entry)))
            {
                return false;
            }
            Invoke(() => entry.Focus());
            // At most 100 characters are deleted, and deleting stops as soon as one step leaves
            // the text unchanged, so a longer text keeps its first part. Each step also removes
            // the last character, not the one before the cursor as the Android backspace key does.
            for (var i = 0; i < 100 && Invoke(() => !string.IsNullOrEmpty(entry.Text)); i++)
            {
                var before = Invoke(() => entry.Text);
                Invoke(() => entry.Text = entry.Text.Substring(0, entry.Text.Length - 1));
                if (Invoke(() => entry.Text) == before)
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks an item of a picker (by its title or the one open), or a date of a date picker.
        /// </summary>
        public bool Pick(string pickerName, string item)
        {
            return Invoke(() =>
            {
                var view = pickerName == null ? OpenPicker : Find(pickerName, 1, v => v is Picker || v is DatePicker)?.View;
                if (view is Picker picker && picker.Items.Contains(item) && Usable(picker))
                {
                    picker.SelectedIndex = picker.Items.IndexOf(item);
                }
                else if (view is DatePicker datePicker && Usable(datePicker) && DateTime.TryParseExact(item, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                {
                    datePicker.Date = date;
                }
                else
                {
                    return false;
                }
                ClosePicker();
                return true;
            });
        }

        public bool Answer(string button)
        {
            var alert = Alert;
            if (alert == null || (button != alert.Accept && button != alert.Cancel))
            {
                return false;
            }
            Alert = null;
            Invoke(() => alert.SetResult(button == alert.Accept));
            return true;
        }

        /// <summary>
        /// The back key: closes an open picker, else the app handles it; when it does not, the
        /// activity finishes.
        /// </summary>
        public void Back()
        {
            Invoke(() =>
            {
                if (OpenPicker != null)
                {
                    ClosePicker();
                }
                else if (_application?.MainPage.SendBackButtonPressed() == false)
                {
                    Closed = true;
                    Show("приложение закрыто");
                }
            });
        }

        /// <summary>
        /// The swipe that opens the side menu.
        /// </summary>
        public bool Menu()
        {
            return Invoke(() =>
            {
                if (_application?.MainPage is FlyoutPage flyoutPage)
                {
                    // The flyout is opened by setting IsPresented directly, so this succeeds even
                    // when the FlyoutPage has IsGestureEnabled set to false. On Android the swipe
                    // would then not open it.
                    flyoutPage.IsPresented = true;
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Moves the web view on top to the address, as a page it loads would.
        /// </summary>
        public bool Open(string url)
        {
            return Invoke(() =>
            {
                var webView = TopPage == null ? null : Visible(TopPage).Select(s => s.View).OfType<WebView>().FirstOrDefault();
                if (webView == null)
                {
                    return false;
                }
                Navigate(webView, url, true);
                return true;
            });
        }

        /// <summary>
        /// A swipe up (down when back is true) in the middle of the largest scroll view on screen
        /// that it moves; a scroll view turned upside down moves the other way.
        /// </summary>
        public bool Scroll(bool back = false)
        {
            return Invoke(() =>
            {
                var page = TopPage;
                var scrollViews = page == null ? new List<ShownView>() : ScrollViews(page);
                foreach (var shown in scrollViews.OrderByDescending(s => s.View.Width * s.View.Height))
                {
                    var scrollView = (ScrollView)shown.View;
                    var up = Vector2.TransformNormal(new Vector2(0, back ? 1 : -1), shown.ToPage);
                    // Each swipe here moves the content by 80% of the scroll view's height, all at
                    // once. A finger swipe on Android moves by the distance swiped and can carry
                    // on as a fling.
                    var step = (up.Y < 0 ? -1 : 1) * scrollView.Height * 0.8;
                    var max = Math.Max(0, scrollView.ContentSize.Height - scrollView.Height);
                    var y = Math.Max(0, Math.Min(max, scrollView.ScrollY - step));
                    if (Math.Abs(y - scrollView.ScrollY) > 0.5)
                    {
                        ((IScrollViewController)scrollView).SetScrolledPosition(scrollView.ScrollX, y);
                        return true;
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// The scroll views on the screen, in drawing order.
        /// </summary>
        private static List<ShownView> ScrollViews(Page page)
        {
            var scrollViews = new List<ShownView>();
            Collect(page, Matrix3x2.Identity, new List<Tuple<VisualElement, Matrix3x2>>(), scrollViews, true);
            return scrollViews;
        }

        private static bool Scrollable(Page page)
        {
            return ScrollViews(page).Select(v => (ScrollView)v.View).Any(v => v.Rotation == 0 && v.ScrollY + v.Height < v.ContentSize.Height - 1);
        }

        private ShownView Find(string text, int index, Func<VisualElement, bool> kind = null)
        {
            var page = TopPage;
            if (page == null)
            {
                return null;
            }
            var shown = Visible(page).Where(s => kind == null || kind(s.View)).ToList();
            var exact = shown.Where(s => Names(s.View).Any(n => n == text)).ToList();
            var matches = exact.Count > 0 ? exact : shown.Where(s => Names(s.View).Any(n => n.Contains(text))).ToList();
            return index >= 1 && index <= matches.Count ? matches[index - 1] : null;
        }

        private static IEnumerable<string> Names(VisualElement view)
        {
            switch (view)
            {
                case Label label: return new[] { Flat(label.Text ?? label.FormattedText?.ToString()) };
                case Button button: return new[] { Flat(button.Text) };
                case Image image: return new[] { ImageName(image.Source) };
                case Entry entry: return new[] { entry.Placeholder ?? "", entry.Text ?? "" };
                case Picker picker: return new[] { picker.Title ?? "" };
                case DatePicker _: return new[] { "дата" };
                default: return new[] { "" };
            }
        }

        private static string Flat(string text)
        {
            return (text ?? "").Replace("\n", " ").Trim();
        }

        private static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri.AbsolutePath.TrimStart('/');
                case null: return "";
                default: return "поток";
            }
        }

        private static string Describe(VisualElement view)
        {
            var disabled = Usable(view) ? "" : " (недоступно)";
            switch (view)
            {
                case Label label: return string.IsNullOrWhiteSpace(label.Text ?? label.FormattedText?.ToString()) ? null : Flat(label.Text ?? label.FormattedText.ToString());
                case Button button: return "[" + Flat(button.Text) + "]" + disabled;
                case Image image: return image.Source == null ? null : "(" + ImageName(image.Source) + ")";
                case Entry entry: return "<" + entry.Placeholder + ": " + (entry.IsPassword ? new string('•', (entry.Text ?? "").Length) : entry.Text) + ">" + disabled;
                case Editor editor: return "<" + editor.Text + ">" + disabled;
                case Picker picker: return "{" + picker.Title + ": " + picker.SelectedItem + "}" + disabled;
                case DatePicker datePicker: return "{дата: " + datePicker.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) + "}" + disabled;
                case WebView webView when webView.Source is HtmlWebViewSource html:
                    var page = System.Net.WebUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Replace(html.Html ?? "", "<[^>]+>", " "));
                    return "веб: " + System.Text.RegularExpressions.Regex.Replace(page, "\\s+", " ").Trim();
                case WebView webView: return "веб: " + (webView.Source as UrlWebViewSource)?.Url;
                case Xamarin.Forms.Maps.Map map: return "карта: " + map.VisibleRegion.Center.Latitude.ToString(CultureInfo.InvariantCulture) + ", " + map.VisibleRegion.Center.Longitude.ToString(CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        /// <summary>
        /// Usable for touch and keys: it and all that contain it are enabled.
        /// </summary>
        private static bool Usable(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement view && !view.IsEnabled)
                {
                    return false;
                }
            }
            return true;
        }

        private static Matrix3x2 Local(VisualElement view)
        {
            var anchor = new Vector2((float)(view.AnchorX * view.Width), (float)(view.AnchorY * view.Height));
            var matrix = Matrix3x2.CreateScale((float)view.Scale, anchor)
                * Matrix3x2.CreateRotation((float)(view.Rotation * Math.PI / 180), anchor)
                * Matrix3x2.CreateTranslation((float)(view.X + view.TranslationX), (float)(view.Y + view.TranslationY));
            if (view.Parent is ScrollView scrollView)
            {
                matrix *= Matrix3x2.CreateTranslation((float)-scrollView.ScrollX, (float)-scrollView.ScrollY);
            }
            return matrix;
        }

        private static bool Inside(VisualElement view, Matrix3x2 toPage, Vector2 point)
        {
            Matrix3x2 toLocal;
            if (!Matrix3x2.Invert(toPage, out toLocal))
            {
                return false;
            }
            var local = Vector2.Transform(point, toLocal);
            return local.X >= 0 && local.Y >= 0 && local.X <= view.Width && local.Y <= view.Height;
        }

        /// <summary>
        /// What is on the screen, in drawing order: visible views whose centre lies inside the
        /// screen and inside every scroll view that holds them.
        /// </summary>
        private List<ShownView> Visible(Page page)
        {
            var list = new List<ShownView>();
            Collect(page, Matrix3x2.Identity, new List<Tuple<VisualElement, Matrix3x2>>(), list);
            return list;
        }

        private static void Collect(Element element, Matrix3x2 parentToPage, List<Tuple<VisualElement, Matrix3x2>> clips, List<ShownView> list, bool scrollViews = false)
        {
            var view = element as VisualElement;
            var toPage = parentToPage;
            if (view != null)
            {
                if (!view.IsVisible || view.Opacity <= 0)
                {
                    return;
                }
                toPage = (view is Page ? Matrix3x2.Identity : Local(view)) * parentToPage;
                var center = Vector2.Transform(new Vector2((float)view.Width / 2, (float)view.Height / 2), toPage);
                var onScreen = center.X >= 0 && center.Y >= 0 && center.X <= DisplayWidth && center.Y <= DisplayHeight
                    && clips.All(c => Inside(c.Item1, c.Item2, center));
                var text = onScreen ? (scrollViews ? (view is ScrollView ? "" : null) : Describe(view)) : null;
                if (text != null)
                {
                    list.Add(new ShownView { View = view, Text = text, ToPage = toPage });
                }
                if (view is ScrollView)
                {
                    clips = clips.Concat(new[] { Tuple.Create(view, toPage) }).ToList();
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Collect(child, toPage, clips, list, scrollViews);
            }
        }

        /// <summary>
        /// Delivers a touch at a point of the page as Android does: the topmost view under it that
        /// takes touches gets it first, then the views under that one.
        /// </summary>
        private bool Touch(Element element, Matrix3x2 parentToPage, Vector2 point, bool enabled)
        {
            var view = element as VisualElement;
            var toPage = parentToPage;
            if (view != null)
            {
                if (!view.IsVisible || view.InputTransparent)
                {
                    return false;
                }
                toPage = (view is Page ? Matrix3x2.Identity : Local(view)) * parentToPage;
                if (!(view is Page) && !Inside(view, toPage, point))
                {
                    return false;
                }
                enabled = enabled && view.IsEnabled;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.Reverse())
            {
                if (Touch(child, toPage, point, enabled))
                {
                    return true;
                }
            }
            var taps = (view as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            if (view is Button || view is InputView || view is Picker || view is DatePicker || taps.Count > 0)
            {
                if (enabled)
                {
                    // Only Clicked and the button's command are raised here. A real touch on an
                    // Android button also raises Pressed before Clicked and Released after it.
                    if (view is Button button)
                    {
                        ((IButtonController)button).SendClicked();
                    }
                    else if (taps.Count == 0)
                    {
                        view.Focus();
                    }
                    foreach (var tap in taps)
                    {
                        tap.SendTapped((View)view);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
