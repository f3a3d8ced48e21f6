/*
 * Builds each window's own title bar and the main window's menu and page buttons in code, then
 * finds those controls again by name. LoadWindowButtonsAndTitle wraps a window's content in a
 * DockPanel that holds the title bar, which removes the system frame. FindElement calls it before
 * every lookup in the main window, so a named control can be looked up before the chrome exists.
 * LoadPageButtons sets which buttons show for the page in the main frame. Images are PNG resources
 * loaded by pack URI; sprites are cut into frames once and cached. Visual tree searches and a
 * flush of queued mouse messages round it off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QUALERIO.Pages;

namespace QUALERIO
{
    /// <summary>
    /// The GUI's helper: the title bar and window buttons of every window, the page buttons of the
    /// main window, images by their resource names, searches of the visual tree. The engine's
    /// checks (AmIPE, LogException, GetDirectorySize ...) it has from FunctionCore.Helper.
    /// </summary>
    public class Helper : FunctionCore.Helper
    {
        /// <summary>
        /// Sprite frames by resource name, kept for the life of the program; the first call for a
        /// name sets how it is sliced.
        /// </summary>
        private static readonly Dictionary<string, List<CroppedBitmap>> Sprites = new Dictionary<string, List<CroppedBitmap>>();

        /// <summary>
        /// Private: every member shown here is static, so no instance is needed.
        /// </summary>
        private Helper()
        {
        }

        #region Window chrome and page buttons

        /// <summary>
        /// Puts a title bar with the window buttons (minimise, maximise and restore where allowed,
        /// close) above the window's content; the main window gets the menu and the page buttons
        /// too. Built once per window.
        /// </summary>
        public static void LoadWindowButtonsAndTitle(Window window, bool canMinimize, bool canMaximize)
        {
            // Guard: a second call for the same window returns at once, so the first call's flags
            // decide which buttons it has.
            if (LogicalTreeHelper.FindLogicalNode(window, "WindowButtons") != null)
            {
                return;
            }
            // The system title bar is removed; the title bar built below takes its place.
            window.WindowStyle = WindowStyle.None;
            var buttons = new StackPanel
            {
                Name = "WindowButtons",
                Orientation = Orientation.Horizontal
            };
            if (canMinimize)
            {
                // Frames of the four-frame WindowSprite: 0 minimise, 1 maximise, 2 restore, 3
                // close.
                buttons.Children.Add(WindowButton("MinimizeButton", 0, Properties.Resources.Minimize));
            }
            if (canMaximize)
            {
                Button maximize = WindowButton("MaximizeButton", 1, Properties.Resources.Maximize);
                Button restore = WindowButton("RestoreButton", 2, Properties.Resources.Restore);
                // Only one of maximise and restore is visible at a time; StateChanged swaps them
                // each time the window is maximised or restored.
                restore.Visibility = Visibility.Collapsed;
                window.StateChanged += (sender, e) =>
                {
                    maximize.Visibility = window.WindowState == WindowState.Maximized ? Visibility.Collapsed : Visibility.Visible;
                    restore.Visibility = window.WindowState == WindowState.Maximized ? Visibility.Visible : Visibility.Collapsed;
                };
                buttons.Children.Add(maximize);
                buttons.Children.Add(restore);
            }
            buttons.Children.Add(WindowButton("CloseButton", 3, Properties.Resources.Close));
            var titleBar = new DockPanel();
            // A DockPanel fills its remaining space with its last child, so the docked buttons are
            // added first and the title text stretches over the rest.
            DockPanel.SetDock(buttons, Dock.Right);
            titleBar.Children.Add(buttons);
            titleBar.Children.Add(new TextBlock
            {
                Name = "WindowTitleTB",
                Text = string.IsNullOrEmpty(window.Title) ? MainWindow.ProductName : window.Title,
                Margin = new Thickness(8, 4, 8, 4),
                VerticalAlignment = VerticalAlignment.Center
            });
            // Order of the root's children: the title bar on top, then the menu (it docks itself
            // to the top), the page buttons at the bottom, and last the old content, which fills
            // the middle.
            var root = new DockPanel { Name = "WindowRoot" };
            DockPanel.SetDock(titleBar, Dock.Top);
            root.Children.Add(titleBar);
            if (window is MainWindow)
            {
                root.Children.Add(MenuPanel());
                root.Children.Add(PageButtonPanel());
            }
            // The content is detached first, because an element can have only one logical parent.
            var content = window.Content as UIElement;
            window.Content = null;
            root.Children.Add(content);
            window.Content = root;
        }

        /// <summary>
        /// The style key is the name plus "Style", for example CloseButtonStyle; FindResource
        /// throws when the application has no such key.
        /// </summary>
        private static Button WindowButton(string name, int frame, string toolTip)
        {
            var image = new Image
            {
                Source = initSprite(4, "WindowSprite")[frame],
                Width = 16,
                Height = 16
            };
            return new Button
            {
                Name = name,
                Style = (Style)Application.Current.FindResource(name + "Style"),
                ToolTip = toolTip,
                Content = image
            };
        }

        private static Button PageButton(string name, string style, object content) =>
            new Button
            {
                Name = name,
                Style = (Style)Application.Current.FindResource(style),
                Content = content,
                MinWidth = 90,
                Margin = new Thickness(4)
            };

        /// <summary>
        /// The frame index comes as a string from the resources and is parsed into an index of the
        /// three-frame MenuSprite; text that is not a number throws FormatException.
        /// </summary>
        private static Image MenuImage(string frame) => new Image
        {
            Source = initSprite(3, "MenuSprite")[int.Parse(frame)],
            Width = 24,
            Height = 24
        };

        /// <summary>
        /// The menu above the pages: home, the page's title, help, update and info.
        /// </summary>
        private static DockPanel MenuPanel()
        {
            // Hidden until a page calls ShowTopPanel.
            var panel = new DockPanel
            {
                Name = "TopPanel",
                Visibility = Visibility.Collapsed
            };
            DockPanel.SetDock(panel, Dock.Top);
            var right = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(right, Dock.Right);
            right.Children.Add(PageButton("HelpButton", "HelpButtonStyle", MenuImage(Properties.Resources.HelpImage)));
            right.Children.Add(PageButton("UpdateButton", "UpdateButtonStyle", MenuImage(Properties.Resources.UpdateImage)));
            right.Children.Add(PageButton("InfoButton", "InfoButtonStyle", MenuImage(Properties.Resources.InfoImage)));
            // The home button is docked left and the help, update and info buttons right; the
            // title text added last fills the space between them.
            Button home = PageButton("HomeButton", "HomeButtonStyle", Dictionaries.GalroVia.Menu);
            DockPanel.SetDock(home, Dock.Left);
            panel.Children.Add(right);
            panel.Children.Add(home);
            panel.Children.Add(new TextBlock
            {
                Name = "TitleTB",
                FontSize = 18,
                Margin = new Thickness(8),
                VerticalAlignment = VerticalAlignment.Center
            });
            return panel;
        }

        /// <summary>
        /// The buttons below the pages: back, next (delete now on the pages that start a run),
        /// finish, abort, save.
        /// </summary>
        private static StackPanel PageButtonPanel()
        {
            // All five buttons exist from the start; LoadPageButtons decides which of them show.
            var panel = new StackPanel
            {
                Name = "PageButtons",
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            DockPanel.SetDock(panel, Dock.Bottom);
            panel.Children.Add(PageButton("BackButton", "BackButtonStyle", Dictionaries.GalroVia.Back));
            panel.Children.Add(PageButton("NextButton", "NextButtonStyle", Dictionaries.GalroVia.Next));
            panel.Children.Add(PageButton("SaveButton", "SaveButtonStyle", Dictionaries.GalroVia.Save));
            panel.Children.Add(PageButton("AbortButton", "AbortButtonStyle", Dictionaries.GalroVia.Abort));
            panel.Children.Add(PageButton("FinishButton", "FinishButtonStyle", Dictionaries.GalroVia.Finish));
            return panel;
        }

        /// <summary>
        /// Shows the page buttons the current page of the main window has.
        /// </summary>
        public static void LoadPageButtons()
        {
            // The page is known by its type name; an empty frame gives null, and then every page
            // test below is false.
            string page = MainWindow.main._mainFrame.Content?.GetType().Name;
            // The pages that start a run turn Next into the delete-now button.
            bool startsRun = page == nameof(MethodChooserPage) || page == nameof(Pages.PEStartPage);
            bool finishes = page == nameof(ReportPage) || page == nameof(UpdateAboutPage) || page == nameof(SettingsPage);
            // Example, on LastPage outside Windows PE: Home and Abort show; Back, Finish and Next
            // are hidden.
            SetVisible("HomeButton", page != nameof(StartPage) && !AmIPE());
            SetVisible("UpdateButton", !AmIPE());
            SetVisible("InfoButton", !AmIPE());
            SetVisible("BackButton", page != nameof(StartPage) && page != nameof(LastPage));
            SetVisible("FinishButton", finishes);
            SetVisible("AbortButton", page == nameof(LastPage));
            // Save is always hidden here; LastPage shows it once a run has written a report.
            SetVisible("SaveButton", false);
            var next = (Button)FindElement("NextButton", MainWindow.main);
            next.Visibility = page == nameof(StartPage) || page == nameof(LastPage) || finishes ? Visibility.Collapsed : Visibility.Visible;
            next.Style = (Style)Application.Current.FindResource(startsRun ? "DelNowButtonStyle" : "NextButtonStyle");
            next.Content = startsRun ? Dictionaries.GalroVia.DelNow : Dictionaries.GalroVia.Next;
            // Next always starts disabled; the page enables it through EnableNextButton when its
            // input allows going on.
            next.IsEnabled = false;
        }

        /// <summary>
        /// A missing element throws ArgumentOutOfRangeException from FindElement, which callers
        /// such as LastPage catch.
        /// </summary>
        private static void SetVisible(string name, bool visible) => ((UIElement)FindElement(name, MainWindow.main)).Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

        public static void ShowTopPanel() => SetVisible("TopPanel", true);

        public static void SetTitleTB(string title) => ((TextBlock)FindElement("TitleTB", MainWindow.main)).Text = title;

        public static void EnableNextButton() => ((Button)FindElement("NextButton", MainWindow.main)).IsEnabled = true;

        public static void DisableNextButton() => ((Button)FindElement("NextButton", MainWindow.main)).IsEnabled = false;

        /// <summary>
        /// An element of the window by its name; ArgumentOutOfRangeException when there is none
        /// (yet).
        /// </summary>
        public static object FindElement(string name, DependencyObject root)
        {
            // Builds the chrome of the main window if it has none yet, with minimise but without
            // maximise; a later call with other flags no longer changes it.
            if (root is MainWindow main)
            {
                LoadWindowButtonsAndTitle(main, true, false);
            }
            return LogicalTreeHelper.FindLogicalNode(root, name) ?? throw new ArgumentOutOfRangeException(nameof(name), name);
        }

        /// <summary>
        /// Drops the mouse clicks that came in while the program was busy.
        /// </summary>
        public static void FlushMouseMessages()
        {
            // PeekMessage with a null window and remove flag 1 removes messages in the mouse range
            // 0x0200–0x020E from this thread's queue; the loop runs until none is left.
            while (PeekMessage(out _, IntPtr.Zero, 0x0200, 0x020E, 1))
            {
            }
        }

        [DllImport("user32.dll")]
        private static extern bool PeekMessage(out MSG message, IntPtr window, uint filterMin, uint filterMax, uint remove);

        /// <summary>
        /// Sequential layout with the fields of the Win32 MSG in order; the removed message itself
        /// is discarded.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MSG
        {
            public IntPtr Window;
            public uint Message;
            public IntPtr WParam;
            public IntPtr LParam;
            public uint Time;
            public int X;
            public int Y;
        }

        /// <summary>
        /// Where a window is placed over the main window: top in X, left in Y.
        /// </summary>
        public static Point GetPos(Window window)
        {
            // X holds the top and Y the left. Example: owner top 100, owner height 800, window
            // height 400 give X = 100 + (800 − 400) / 2 = 300.
            Window owner = MainWindow.main;
            if (owner == null)
            {
                // Without a main window the window is centred on the primary screen.
                return new Point((SystemParameters.PrimaryScreenHeight - window.Height) / 2, (SystemParameters.PrimaryScreenWidth - window.Width) / 2);
            }
            return new Point(owner.Top + (owner.ActualHeight - window.Height) / 2, owner.Left + (owner.ActualWidth - window.Width) / 2);
        }

        #endregion

        /// <summary>
        /// Bytes in the unit ("GB", "MB", "KB"), to two decimals: 1,610,612,736 bytes are 1.5 GB.
        /// </summary>
        public static double ConvertSize(double bytes, string unit)
        {
            // Any other unit, and any other case such as "gb", gives power 0 and leaves the bytes
            // as they are, rounded. Example: 1,572,864 bytes in "MB" are 1,572,864 / 1024² = 1.5.
            int power = unit == "GB" ? 3 : unit == "MB" ? 2 : unit == "KB" ? 1 : 0;
            return Math.Round(bytes / Math.Pow(1024, power), 2);
        }

        #region Images

        /// <summary>
        /// An image of the program's resources by its name.
        /// </summary>
        public static BitmapImage SetBitmap(string resourceName) => new BitmapImage(new Uri("pack://application:,,,/Resources/" + resourceName + ".png", UriKind.Absolute));

        /// <summary>
        /// A new BitmapImage on every call; only the sprites are cached.
        /// </summary>
        public static BitmapSource GetImageSource(string resourceName) => SetBitmap(resourceName);

        public static void SetImageSource(Image image, string resourceName) => image.Source = GetImageSource(resourceName);

        public static void setImage(Image image, string resourceName) => image.Source = GetImageSource(resourceName);

        /// <summary>
        /// The frames of a sprite: a column of equally high images.
        /// </summary>
        public static List<CroppedBitmap> initSprite(int frameCount, string resourceName)
        {
            if (!Sprites.TryGetValue(resourceName, out List<CroppedBitmap> frames))
            {
                BitmapImage sprite = SetBitmap(resourceName);
                // Integer division: a 16×64 sprite with 4 frames gives 16-pixel frames starting at
                // y 0, 16, 32 and 48; rows left over by the division are dropped.
                int height = sprite.PixelHeight / frameCount;
                frames = Enumerable.Range(0, frameCount).Select(i => new CroppedBitmap(sprite, new Int32Rect(0, i * height, sprite.PixelWidth, height))).ToList();
                Sprites[resourceName] = frames;
            }
            return frames;
        }

        /// <summary>
        /// Makes a start page button a tile: its image, its heading and what it does.
        /// </summary>
        public static void setKachelImage(Button button, string resourceName)
        {
            string tile;
            // Every "Icon" in the name is removed before matching: "DelFilesIcon" maps to
            // Kachel_Del_files, whose heading is the string Kachel_Del_files_Header and whose text
            // is Kachel_Del_files.
            switch (resourceName.Replace("Icon", string.Empty))
            {
                case "Analysis":
                    tile = "Kachel_Analysis";
                    break;
                case "DelFiles":
                    tile = "Kachel_Del_files";
                    break;
                case "DelBrowserData":
                    tile = "Kachel_Del_Browserdata";
                    break;
                case "DelWinProgData":
                    tile = "Kachel_Del_win_prog_data";
                    break;
                case "DelDrives":
                    tile = "Kachel_Del_drives";
                    break;
                case "DelFreeSpace":
                    tile = "Kachel_Del_free_space";
                    break;
                default:
                    // A name with no tile gets a heading of its own but no description text.
                    tile = null;
                    break;
            }
            var content = new StackPanel
            {
                Width = 180,
                Margin = new Thickness(8)
            };
            content.Children.Add(new Image
            {
                Source = GetImageSource(resourceName),
                Width = 48,
                Height = 48
            });
            // Outside the tile names, SettingsIcon heads as Settings, ReportIcon as Reports, and
            // every other name as Update_Info.
            string heading = tile == null ? (resourceName == "SettingsIcon" ? PageStrings.Settings : resourceName == "ReportIcon" ? PageStrings.Reports : PageStrings.Update_Info) : PageStrings.ResourceManager.GetString(tile + "_Header");
            content.Children.Add(new TextBlock
            {
                Text = heading,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center
            });
            if (tile != null)
            {
                content.Children.Add(new TextBlock
                {
                    Text = PageStrings.ResourceManager.GetString(tile),
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center
                });
            }
            // Replaces whatever the button held before.
            button.Content = content;
        }

        #endregion

        #region Visual tree

        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var found = new List<T>();
            // The parent itself is never in the list; a parent that is not a DependencyObject
            // throws InvalidCastException.
            CollectVisualChildren((DependencyObject)parent, found);
            return found;
        }

        /// <summary>
        /// Adds every element of type T below the element, depth first.
        /// </summary>
        private static void CollectVisualChildren<T>(DependencyObject element, List<T> found) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    found.Add(match);
                }
                // The search goes on below a match as well, so nested elements of type T are all
                // collected.
                CollectVisualChildren(child, found);
            }
        }

        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // The search starts at the parent, so the child itself is never returned; null when no
            // ancestor is a T.
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        #endregion
    }
}
