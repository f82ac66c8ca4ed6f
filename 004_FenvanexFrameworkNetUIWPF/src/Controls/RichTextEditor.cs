/*
 * A lookless WPF rich-text editor that keeps a templated RichTextBox and its toolbar in step with
 * bindable RTF, plain-text and colour properties. Typing is debounced: only after the text stops
 * changing for 400 ms is the document saved back to RtfContent and PlainContent. Selection changes
 * are batched into one dispatcher call that refreshes the toolbar from the selection's formatting.
 * Toolbar edits push formatting onto the selection. A shared _isUpdating flag stops each direction
 * from echoing back into the other. Font and size lists come first from instance properties, then
 * from static defaults shared by all instances, then from built-in fallbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fenvanex.Framework.Net.UI.WPF.Controls
{
    /// <summary>
    /// The template supplies these named parts; any missing part is left null and the code that
    /// uses it skips that part.
    /// </summary>
    [TemplatePart(Name = "PART_rtbEditor", Type = typeof(RichTextBox))]
    [TemplatePart(Name = "PART_cmbFontFamily", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_cmbFontSize", Type = typeof(ComboBox))]
    [TemplatePart(Name = "PART_btnBold", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnItalic", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnUnderline", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnAlignLeft", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnAlignCenter", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnAlignRight", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnAlignJustify", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnBullets", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_btnNumbering", Type = typeof(ToggleButton))]
    public class RichTextEditor : Control
    {
        /// <summary>
        /// Re-entrancy guard, set while this class pushes values between the document, the toolbar
        /// and the dependency properties. Handlers fired by those writes see it and return, so a
        /// sync never triggers the opposite sync.
        /// </summary>
        private bool _isUpdating;
        /// <summary>
        /// Template parts, fetched in OnApplyTemplate; all stay null until a template is applied.
        /// </summary>
        private RichTextBox? rtbEditor;
        private ComboBox? cmbFontFamily;
        private ComboBox? cmbFontSize;
        private ToggleButton? btnBold;
        private ToggleButton? btnItalic;
        private ToggleButton? btnUnderline;
        private ToggleButton? btnAlignLeft;
        private ToggleButton? btnAlignCenter;
        private ToggleButton? btnAlignRight;
        private ToggleButton? btnAlignJustify;
        private ToggleButton? btnBullets;
        private ToggleButton? btnNumbering;

        /// <summary>
        /// Debounce timer: each TextChanged restarts it, so RTF serialization runs once, 400 ms
        /// after the last edit.
        /// </summary>
        private DispatcherTimer? _typingTimer;
        /// <summary>
        /// One converter shared by all instances, used to turn hex strings into brushes.
        /// </summary>
        private static readonly BrushConverter _brushConverter = new BrushConverter();

        #region Caches & Helpers

        /// <summary>
        /// Installed fonts sorted by Source, built on first use and then shared by every instance.
        /// </summary>
        private static List<FontFamily>? _systemFontsCache;
        /// <summary>
        /// Maps a font name, ignoring case, to the exact FontFamily instance in the family combo
        /// box's ItemsSource. UpdateToolbarState uses it to select that same instance.
        /// </summary>
        private Dictionary<string, FontFamily>? _fontFamilyCache;

        /// <summary>
        /// True while a toolbar refresh is queued, so a burst of SelectionChanged events schedules
        /// only one refresh.
        /// </summary>
        private bool _isSelectionUpdatePending;
        /// <summary>
        /// The size text last written by UpdateToolbarState. LostFocus compares against it so that
        /// an unedited, rounded display value is never written back to the selection.
        /// </summary>
        private string? _displayedFontSizeText;

        #endregion Caches & Helpers

        #region Dependency Properties

        /// <summary>
        /// Two-way by default. Setting it from outside reloads the document unless the change came
        /// from UpdateBoundProperties.
        /// </summary>
        public static readonly DependencyProperty RtfContentProperty =
            DependencyProperty.Register("RtfContent", typeof(string), typeof(RichTextEditor),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRtfContentChanged));

        /// <summary>
        /// Written only by UpdateBoundProperties. There is no change callback, so setting it from
        /// outside leaves the document as it is.
        /// </summary>
        public static readonly DependencyProperty PlainContentProperty =
            DependencyProperty.Register("PlainContent", typeof(string), typeof(RichTextEditor),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Hex colour of the selection's foreground. An outside change is parsed, for example
        /// "#FF0000" to a red brush, and applied to the selection. Changes made while _isUpdating
        /// is set, such as the toolbar refresh writing the current colour, are ignored.
        /// </summary>
        public static readonly DependencyProperty SelectionHexForegroundColorProperty =
            DependencyProperty.Register("SelectionHexForegroundColor", typeof(string), typeof(RichTextEditor),
                new PropertyMetadata("#FF000000", (DependencyObject obj, DependencyPropertyChangedEventArgs e) =>
                {
                    try
                    {
                        if (obj is RichTextEditor editor && !editor._isUpdating)
                        {
                            Brush? brush = null;
                            // A null or empty value gives no brush, so the selection keeps its
                            // colour.
                            if (e.NewValue is string hex && !string.IsNullOrEmpty(hex))
                            {
                                brush = _brushConverter.ConvertFromString(hex) as Brush;
                            }
                            if (brush != null)
                            {
                                editor.ApplyPropertyValueToSelection(TextElement.ForegroundProperty, brush);
                            }
                        }
                    }
                    catch (FormatException) { }
                    catch (Exception) { }
                }));

        /// <summary>
        /// Typed as object so it can take a comma- or semicolon-separated string, FontFamily or
        /// string collections, or a mixed list; ResolveFontFamilies interprets it.
        /// </summary>
        public static readonly DependencyProperty AvailableFontFamiliesProperty =
            DependencyProperty.Register("AvailableFontFamilies", typeof(object), typeof(RichTextEditor),
                new FrameworkPropertyMetadata(null, OnAvailableFontFamiliesChanged));

        /// <summary>
        /// Accepts a separated string or a collection of numbers or strings, read as points by
        /// ResolveFontSizes.
        /// </summary>
        public static readonly DependencyProperty AvailableFontSizesProperty =
            DependencyProperty.Register("AvailableFontSizes", typeof(object), typeof(RichTextEditor),
                new FrameworkPropertyMetadata(null, OnAvailableFontSizesChanged));

        /// <summary>
        /// Public list of common font names; GetEffectiveFontFamilies does not fall back to it, its
        /// last fallback is the installed system fonts.
        /// </summary>
        public static readonly IReadOnlyList<string> StandardFonts = new[] { "Arial", "Calibri", "Cambria", "Consolas", "Courier New", "Georgia", "Segoe UI", "Tahoma", "Times New Roman", "Trebuchet MS", "Verdana" };
        /// <summary>
        /// Point sizes used as the last fallback for the size combo box.
        /// </summary>
        public static readonly IReadOnlyList<double> StandardFontSizes = new[] { 8d, 9d, 10d, 11d, 12d, 14d, 16d, 18d, 20d, 24d, 28d, 36d, 48d, 72d };

        /// <summary>
        /// Static defaults shared by all instances. Each property setter raises
        /// DefaultSettingsChanged so every loaded editor rebuilds its lists.
        /// </summary>
        private static object? _defaultFontFamilies;
        private static object? _defaultFontSizes;
        private static object? _defaultFontFamily;
        private static object? _defaultFontSize;
        public static object? DefaultFontFamilies
        {
            get => _defaultFontFamilies;
            set { _defaultFontFamilies = value; DefaultSettingsChanged?.Invoke(null, System.EventArgs.Empty); }
        }
        public static object? DefaultFontSizes
        {
            get => _defaultFontSizes;
            set { _defaultFontSizes = value; DefaultSettingsChanged?.Invoke(null, System.EventArgs.Empty); }
        }
        public static object? DefaultFontFamily
        {
            get => _defaultFontFamily;
            set { _defaultFontFamily = value; DefaultSettingsChanged?.Invoke(null, System.EventArgs.Empty); }
        }
        public static object? DefaultFontSize
        {
            get => _defaultFontSize;
            set { _defaultFontSize = value; DefaultSettingsChanged?.Invoke(null, System.EventArgs.Empty); }
        }

        /// <summary>
        /// Static event with a null sender. Editors subscribe while loaded, which keeps them
        /// reachable until they unsubscribe on Unloaded.
        /// </summary>
        public static event System.EventHandler? DefaultSettingsChanged;

        /// <summary>
        /// Sets only the arguments that are not null and raises DefaultSettingsChanged once.
        /// Passing null keeps the earlier value, so this method cannot clear a default.
        /// </summary>
        public static void ConfigureDefaults(object? fontFamilies = null, object? defaultFontFamily = null, object? fontSizes = null, object? defaultFontSize = null)
        {
            if (fontFamilies != null) { _defaultFontFamilies = fontFamilies; }
            if (defaultFontFamily != null) { _defaultFontFamily = defaultFontFamily; }
            if (fontSizes != null) { _defaultFontSizes = fontSizes; }
            if (defaultFontSize != null) { _defaultFontSize = defaultFontSize; }
            DefaultSettingsChanged?.Invoke(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Order matters: the default font and size are applied first, so the rebuilt lists include
        /// them, and the toolbar then reflects the rebuilt lists.
        /// </summary>
        private void OnDefaultSettingsChanged(object? sender, System.EventArgs e)
        {
            ApplyDefaultFontSettings();
            InitializeFontFamilies();
            InitializeFontSizes();
            UpdateToolbarState();
        }

        /// <summary>
        /// Rebuilds the family list so the control's new font appears in it even when absent from
        /// the source list, then re-syncs the toolbar.
        /// </summary>
        private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextEditor editor)
            {
                editor.InitializeFontFamilies();
                editor.UpdateToolbarState();
            }
        }

        /// <summary>
        /// Rebuilds the size list, which includes the control's current size, then re-syncs the
        /// toolbar.
        /// </summary>
        private static void OnFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextEditor editor)
            {
                editor.InitializeFontSizes();
                editor.UpdateToolbarState();
            }
        }

        /// <summary>
        /// SetCurrentValue changes the effective value while leaving any binding on FontFamily or
        /// FontSize in place.
        /// </summary>
        private void ApplyDefaultFontSettings()
        {
            if (DefaultFontFamily != null)
            {
                var ff = ResolveFontFamily(DefaultFontFamily);
                if (ff != null)
                {
                    SetCurrentValue(FontFamilyProperty, ff);
                }
            }
            // DefaultFontSize is read as points and converted to device-independent units. For
            // example, 12 pt times 96/72 gives 16 DIP.
            if (DefaultFontSize != null && TryResolveFontSize(DefaultFontSize, out double ps))
            {
                SetCurrentValue(FontSizeProperty, ps * PointsToDip);
            }
        }

        public object? AvailableFontFamilies
        {
            get => GetValue(AvailableFontFamiliesProperty);
            set => SetValue(AvailableFontFamiliesProperty, value);
        }

        public object? AvailableFontSizes
        {
            get => GetValue(AvailableFontSizesProperty);
            set => SetValue(AvailableFontSizesProperty, value);
        }

        public static readonly DependencyProperty IsSpellCheckEnabledProperty =
            DependencyProperty.Register("IsSpellCheckEnabled", typeof(bool), typeof(RichTextEditor), new PropertyMetadata(true));

        public bool IsSpellCheckEnabled
        {
            get => (bool)GetValue(IsSpellCheckEnabledProperty);
            set => SetValue(IsSpellCheckEnabledProperty, value);
        }

        public string RtfContent
        {
            get => (string)GetValue(RtfContentProperty);
            set => SetValue(RtfContentProperty, value);
        }

        public string PlainContent
        {
            get => (string)GetValue(PlainContentProperty);
            set => SetValue(PlainContentProperty, value);
        }

        public string SelectionHexForegroundColor
        {
            get => (string)GetValue(SelectionHexForegroundColorProperty);
            set => SetValue(SelectionHexForegroundColorProperty, value);
        }

        #endregion Dependency Properties

        #region Constructor

        /// <summary>
        /// Points the control at its default style and overrides FontFamily and FontSize to start
        /// from the system message font. Their change callbacks refresh the combo boxes and
        /// toolbar.
        /// </summary>
        static RichTextEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RichTextEditor), new FrameworkPropertyMetadata(typeof(RichTextEditor)));
            FontFamilyProperty.OverrideMetadata(typeof(RichTextEditor), new FrameworkPropertyMetadata(SystemFonts.MessageFontFamily, FrameworkPropertyMetadataOptions.Inherits, OnFontFamilyChanged));
            FontSizeProperty.OverrideMetadata(typeof(RichTextEditor), new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.Inherits, OnFontSizeChanged));
        }

        public RichTextEditor()
        {
            // 400 ms of quiet ends a typing burst. Keys at 0, 100 and 300 ms give one tick at
            // about 700 ms.
            _typingTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            _typingTimer.Tick += TypingTimer_Tick;

            // Removing before adding keeps exactly one subscription if Loaded fires more than
            // once, for example after the control is re-parented.
            Loaded += (s, e) =>
            {
                DefaultSettingsChanged -= OnDefaultSettingsChanged;
                DefaultSettingsChanged += OnDefaultSettingsChanged;
            };
            // Dropping the handler lets the static event release this instance once it leaves the
            // tree.
            Unloaded += (s, e) =>
            {
                DefaultSettingsChanged -= OnDefaultSettingsChanged;
            };
        }
        #endregion Constructor

        #region Template & Initialization

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Handlers are detached from the previous parts first, so re-templating neither leaves
            // them on old elements nor doubles them on reused ones.
            if (rtbEditor != null)
            {
                rtbEditor.TextChanged -= RtbEditor_TextChanged;
                rtbEditor.SelectionChanged -= RtbEditor_SelectionChanged;
            }

            if (cmbFontFamily != null)
            {
                cmbFontFamily.SelectionChanged -= FontFamily_SelectionChanged;
            }

            if (cmbFontSize != null)
            {
                cmbFontSize.SelectionChanged -= FontSizeComboBox_SelectionChanged;
                cmbFontSize.LostFocus -= FontSizeComboBox_LostFocus;
                cmbFontSize.KeyDown -= FontSizeComboBox_KeyDown;
            }

            base.OnApplyTemplate();

            rtbEditor = GetTemplateChild("PART_rtbEditor") as RichTextBox;
            cmbFontFamily = GetTemplateChild("PART_cmbFontFamily") as ComboBox;
            cmbFontSize = GetTemplateChild("PART_cmbFontSize") as ComboBox;

            btnBold = GetTemplateChild("PART_btnBold") as ToggleButton;
            btnItalic = GetTemplateChild("PART_btnItalic") as ToggleButton;
            btnUnderline = GetTemplateChild("PART_btnUnderline") as ToggleButton;
            btnAlignLeft = GetTemplateChild("PART_btnAlignLeft") as ToggleButton;
            btnAlignCenter = GetTemplateChild("PART_btnAlignCenter") as ToggleButton;
            btnAlignRight = GetTemplateChild("PART_btnAlignRight") as ToggleButton;
            btnAlignJustify = GetTemplateChild("PART_btnAlignJustify") as ToggleButton;
            btnBullets = GetTemplateChild("PART_btnBullets") as ToggleButton;
            btnNumbering = GetTemplateChild("PART_btnNumbering") as ToggleButton;

            // Events are hooked only on parts the template provides.
            if (rtbEditor != null)
            {
                rtbEditor.TextChanged += RtbEditor_TextChanged;
                rtbEditor.SelectionChanged += RtbEditor_SelectionChanged;
            }

            if (cmbFontFamily != null)
            {
                cmbFontFamily.SelectionChanged += FontFamily_SelectionChanged;
            }

            if (cmbFontSize != null)
            {
                cmbFontSize.SelectionChanged += FontSizeComboBox_SelectionChanged;
                cmbFontSize.LostFocus += FontSizeComboBox_LostFocus;
                cmbFontSize.KeyDown += FontSizeComboBox_KeyDown;
            }

            // Defaults are applied before the lists are built so the current font and size are
            // included. The RTF is loaded after that so the document matches the bound value.
            ApplyDefaultFontSettings();
            InitializeFontFamilies();
            InitializeFontSizes();
            LoadRtfIntoEditor(RtfContent);

            // The first toolbar sync is queued at Loaded priority on the dispatcher rather than
            // run inline, so it reads the selection after the document load above.
            _ = Dispatcher.InvokeAsync(UpdateToolbarState, System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// Changing the instance list rebuilds only the combo box; the toolbar selection is
        /// refreshed on the next selection change.
        /// </summary>
        private static void OnAvailableFontFamiliesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextEditor editor)
            {
                editor.InitializeFontFamilies();
            }
        }

        private static void OnAvailableFontSizesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RichTextEditor editor)
            {
                editor.InitializeFontSizes();
            }
        }

        /// <summary>
        /// Sorted once by Source; later calls return the same shared list.
        /// </summary>
        private static List<FontFamily> GetSystemFonts()
        {
            _systemFontsCache ??= Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            return _systemFontsCache;
        }

        /// <summary>Converts a font family from any supported type (string/FontFamily).</summary>
        public static FontFamily? ResolveFontFamily(object? source)
        {
            // Returns null for null, blank strings and any other type. Strings are trimmed, so "
            // Arial " becomes "Arial".
            if (source == null)
            {
                return null;
            }

            if (source is FontFamily ff)
            {
                return ff;
            }

            if (source is string s && !string.IsNullOrWhiteSpace(s))
            {
                return new FontFamily(s.Trim());
            }

            return null;
        }

        /// <summary>Converts a font size from any numeric or string type.</summary>
        public static bool TryResolveFontSize(object? source, out double size)
        {
            // Non-positive numbers do not return here. They fall through to the string parse,
            // whose positive check also rejects them. Any other type, such as decimal, is parsed
            // from its ToString text, and null fails.
            if (source is double d && d > 0)
            {
                size = d;
                return true;
            }
            if (source is int i && i > 0)
            {
                size = i;
                return true;
            }
            if (source is float f && f > 0)
            {
                size = f;
                return true;
            }
            if (TryParseSize(source?.ToString(), out var parsed))
            {
                size = parsed;
                return true;
            }
            size = 0;
            return false;
        }

        /// <summary>
        /// Always returns a list, empty for null or unrecognised input, so callers can test Count
        /// instead of null.
        /// </summary>
        private static List<FontFamily> ResolveFontFamilies(object? source)
        {
            if (source == null)
            {
                return new List<FontFamily>();
            }

            // A string must be handled before the IEnumerable branches. It is also a non-generic
            // IEnumerable of chars, which the last branch would silently drop. "Arial;
            // Verdana,,Tahoma" gives three families.
            if (source is string comma)
            {
                return comma.Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)).Select(s => new FontFamily(s)).ToList();
            }

            if (source is System.Collections.Generic.IEnumerable<FontFamily> ffColl)
            {
                return ffColl.ToList();
            }

            if (source is System.Collections.Generic.IEnumerable<string> strColl)
            {
                return strColl.Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => new FontFamily(s.Trim())).ToList();
            }

            // Mixed collections keep FontFamily items and non-blank strings and skip everything
            // else.
            if (source is System.Collections.IEnumerable en)
            {
                var list = new List<FontFamily>();
                foreach (var item in en)
                {
                    if (item is FontFamily ff)
                    {
                        list.Add(ff);
                    }
                    else if (item is string s && !string.IsNullOrWhiteSpace(s))
                    {
                        list.Add(new FontFamily(s.Trim()));
                    }
                }
                return list;
            }

            return new List<FontFamily>();
        }

        /// <summary>
        /// Precedence is the instance list, then the static default list, then installed fonts. A
        /// source that resolves to nothing, such as an empty string, falls through to the next.
        /// </summary>
        private IEnumerable<FontFamily> GetEffectiveFontFamilies()
        {
            if (AvailableFontFamilies != null)
            {
                var custom = ResolveFontFamilies(AvailableFontFamilies);
                if (custom.Count > 0)
                {
                    return custom;
                }
            }

            if (DefaultFontFamilies != null)
            {
                var lib = ResolveFontFamilies(DefaultFontFamilies);
                if (lib.Count > 0)
                {
                    return lib;
                }
            }

            return GetSystemFonts();
        }

        /// <summary>
        /// Any exception while building the list is swallowed, leaving the combo box with its
        /// previous items.
        /// </summary>
        private void InitializeFontFamilies()
        {
            try
            {
                if (cmbFontFamily != null)
                {
                    // Duplicates are removed by name ignoring case, keeping the first, then the
                    // list is sorted. This also keeps the ToDictionary below from meeting a
                    // duplicate key.
                    var sourceFonts = GetEffectiveFontFamilies()
                        .GroupBy(f => f.Source, System.StringComparer.OrdinalIgnoreCase).Select(g => g.First()).OrderBy(f => f.Source).ToList();
                    // The control's current family, or the default one, is inserted at the top if
                    // missing so the toolbar can still show it; inserting after sorting keeps it
                    // first.
                    var currentFf = ResolveFontFamily(FontFamily) ?? ResolveFontFamily(DefaultFontFamily);
                    if (currentFf != null && !sourceFonts.Any(f => string.Equals(f.Source, currentFf.Source, System.StringComparison.OrdinalIgnoreCase)))
                    {
                        sourceFonts.Insert(0, currentFf);
                    }

                    _fontFamilyCache = sourceFonts.ToDictionary(f => f.Source, System.StringComparer.OrdinalIgnoreCase);
                    cmbFontFamily.ItemsSource = sourceFonts;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Tries the invariant culture first, then the current culture, and accepts only finite
        /// positive values. "12.5" parses everywhere, while "12,5" is accepted only where the
        /// current culture uses a comma decimal separator.
        /// </summary>
        private static bool TryParseSize(string? text, out double size)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                text = text.Trim();
                // NumberStyles.Float excludes thousands separators, so "1,000" fails the invariant
                // parse and depends on the current culture.
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out size) ||
                    double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out size))
                {
                    if (size > 0 && !double.IsInfinity(size) && !double.IsNaN(size))
                    {
                        return true;
                    }
                }
            }
            size = 0;
            return false;
        }

        /// <summary>
        /// Like ResolveFontFamilies, always returns a list and keeps only positive sizes.
        /// </summary>
        private static List<double> ResolveFontSizes(object? source)
        {
            if (source == null)
            {
                return new List<double>();
            }

            // Splitting on commas happens before parsing, so "10,5" becomes the two sizes 10 and
            // 5, never 10.5.
            if (source is string comma)
            {
                var list = new List<double>();
                foreach (var part in comma.Split(new[] { ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    if (TryParseSize(part, out var d))
                    {
                        list.Add(d);
                    }
                }
                return list;
            }

            // Covers double arrays and lists such as StandardFontSizes; non-positive entries are
            // dropped.
            if (source is System.Collections.Generic.IEnumerable<double> dblColl)
            {
                return dblColl.Where(s => s > 0).ToList();
            }
            if (source is System.Collections.Generic.IEnumerable<int> intColl)
            {
                return intColl.Where(s => s > 0).Select(s => (double)s).ToList();
            }
            if (source is System.Collections.Generic.IEnumerable<string> strColl)
            {
                var list = new List<double>();
                foreach (var s in strColl)
                {
                    if (TryParseSize(s, out var d))
                    {
                        list.Add(d);
                    }
                }
                return list;
            }

            // Mixed collections accept double, int and float directly and try to parse anything
            // else from its text; nulls are skipped.
            if (source is System.Collections.IEnumerable en)
            {
                var list = new List<double>();
                foreach (var item in en)
                {
                    if (item is double d && d > 0)
                    {
                        list.Add(d);
                    }
                    else if (item is int @int && @int > 0)
                    {
                        list.Add(@int);
                    }
                    else if (item is float f && f > 0)
                    {
                        list.Add(f);
                    }
                    else if (item != null && TryParseSize(item.ToString(), out var d2))
                    {
                        list.Add(d2);
                    }
                }
                return list;
            }

            return new List<double>();
        }

        /// <summary>
        /// Same precedence as for families: instance list, then static default, then
        /// StandardFontSizes.
        /// </summary>
        private IEnumerable<double> GetEffectiveFontSizes()
        {
            if (AvailableFontSizes != null)
            {
                var custom = ResolveFontSizes(AvailableFontSizes);
                if (custom.Count > 0)
                {
                    return custom;
                }
            }

            if (DefaultFontSizes != null)
            {
                var lib = ResolveFontSizes(DefaultFontSizes);
                if (lib.Count > 0)
                {
                    return lib;
                }
            }

            return StandardFontSizes;
        }

        /// <summary>
        /// Any exception is swallowed, leaving the previous items in place.
        /// </summary>
        private void InitializeFontSizes()
        {
            try
            {
                if (cmbFontSize != null)
                {
                    var sizesDouble = GetEffectiveFontSizes().ToList();
                    // Uses the control's FontSize when it is positive, otherwise the resolved
                    // DefaultFontSize. The value is added only if the list lacks it.
                    double currentDp = FontSize > 0 ? FontSize : (TryResolveFontSize(DefaultFontSize, out var d2) ? d2 : 0);
                    if (currentDp > 0 && !sizesDouble.Contains(currentDp))
                    {
                        sizesDouble.Add(currentDp);
                    }

                    // Duplicates are removed and the values are sorted as numbers before becoming
                    // invariant strings. So 8, 10, 9 show as "8", "9", "10", not in text order.
                    var sources = sizesDouble.Distinct().OrderBy(s => s).Select(s => s.ToString(CultureInfo.InvariantCulture)).ToList();
                    cmbFontSize.ItemsSource = sources;
                }
            }
            catch (Exception) { }
        }
        #endregion Template & Initialization

        #region Logic: Editor <-> Properties

        /// <summary>
        /// Ignores changes raised by UpdateBoundProperties so saved RTF is not reloaded into the
        /// document being edited.
        /// </summary>
        private static void OnRtfContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (RichTextEditor)d;
            if (editor._isUpdating)
            {
                return;
            }

            editor.LoadRtfIntoEditor(e.NewValue as string);
        }

        /// <summary>
        /// Does nothing before the template supplies the editor; OnApplyTemplate loads the current
        /// RtfContent once it does.
        /// </summary>
        private void LoadRtfIntoEditor(string? rtf)
        {
            if (rtbEditor == null)
            {
                return;
            }

            // Set so the TextChanged raised by replacing the document does not start the typing
            // timer and write the value straight back.
            _isUpdating = true;
            try
            {
                var doc = rtbEditor.Document;
                var textRange = new TextRange(doc.ContentStart, doc.ContentEnd);

                // Null or empty input clears both the text and all formatting instead of loading
                // an empty RTF stream.
                if (rtf == null || string.IsNullOrEmpty(rtf))
                {
                    textRange.Text = string.Empty;
                    textRange.ClearAllProperties();
                    return;
                }

                // The string is encoded as UTF-8 bytes and read as RTF.
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(rtf)))
                {
                    textRange.Load(ms, DataFormats.Rtf);
                }
            }
            catch (Exception)
            {
                // If the text is not loadable RTF, the raw string is shown as plain text so the
                // content is not lost.
                new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd).Text = rtf ?? string.Empty;
            }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Only edits made while _isUpdating is clear, that is user edits, restart the debounce
        /// timer.
        /// </summary>
        private void RtbEditor_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (_isUpdating || rtbEditor == null)
            {
                return;
            }

            // Stop then Start resets the timer's countdown, pushing the tick back by a full
            // interval.
            _typingTimer?.Stop();
            _typingTimer?.Start();
        }

        /// <summary>
        /// The timer is stopped first so it fires once per burst rather than every 400 ms.
        /// </summary>
        private void TypingTimer_Tick(object? sender, System.EventArgs e)
        {
            _typingTimer?.Stop();
            UpdateBoundProperties();
        }

        /// <summary>
        /// Writes the document back to RtfContent and PlainContent with _isUpdating set, so
        /// OnRtfContentChanged does not reload it.
        /// </summary>
        private void UpdateBoundProperties()
        {
            if (rtbEditor == null)
            {
                return;
            }

            _isUpdating = true;
            try
            {
                var textRange = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
                using (var ms = new MemoryStream())
                {
                    // The whole document is saved as RTF into memory.
                    textRange.Save(ms, DataFormats.Rtf);
                    // GetBuffer avoids a copy, but the buffer can be longer than the data, so only
                    // Length bytes are decoded.
                    RtfContent = Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length);
                }
                // Paragraph breaks appear as CR/LF in TextRange.Text, so the final break is
                // trimmed. A single paragraph "Hi" yields "Hi".
                PlainContent = textRange.Text.TrimEnd('\r', '\n');
            }
            catch (Exception) { }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Ignored while the toolbar is being synced, so showing the selection's size does not
        /// re-apply it.
        /// </summary>
        private void FontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdating)
            {
                return;
            }

            if (e.AddedItems.Count > 0)
            {
                var selected = e.AddedItems[0];
                // Items can be ComboBoxItem objects from the template or plain strings from
                // ItemsSource; both reduce to text read as points.
                var text = (selected as ComboBoxItem)?.Content?.ToString() ?? selected?.ToString();
                if (TryParseSize(text, out var points))
                {
                    ApplyFontSize(points);
                }
            }
        }

        /// <summary>
        /// Applies a size typed into the editable combo box when focus leaves it.
        /// </summary>
        private void FontSizeComboBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_isUpdating || cmbFontSize == null)
            {
                return;
            }

            // Unchanged text means the user did not edit it. Re-applying the rounded display
            // value, such as "12" for an 11.5 pt selection, would change the selection's size.
            if (cmbFontSize.Text == _displayedFontSizeText)
            {
                return;
            }

            if (TryParseSize(cmbFontSize.Text, out var points))
            {
                ApplyFontSize(points);
            }
        }

        /// <summary>
        /// Enter applies a typed size and returns focus to the editor.
        /// </summary>
        private void FontSizeComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (cmbFontSize != null && TryParseSize(cmbFontSize.Text, out var points))
                {
                    ApplyFontSize(points);
                    rtbEditor?.Focus();
                }
                // Enter is marked handled even when the text does not parse, so the key goes no
                // further up the tree.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Converts points to device-independent units for the selection; 12 pt becomes 16 DIP.
        /// </summary>
        private void ApplyFontSize(double points)
        {
            if (rtbEditor != null)
            {
                rtbEditor.Selection.ApplyPropertyValue(TextElement.FontSizeProperty, points * PointsToDip);
            }
        }

        /// <summary>
        /// One point is 1/72 inch and one DIP is 1/96 inch. So 12 pt is 16 DIP, and 16 DIP times
        /// 0.75 is 12 pt.
        /// </summary>
        private const double PointsToDip = 96.0 / 72.0;
        private const double DipToPoints = 72.0 / 96.0;

        /// <summary>
        /// Only queues a refresh. Several selection changes before the dispatcher runs collapse
        /// into one UpdateToolbarState call at Background priority.
        /// </summary>
        private void RtbEditor_SelectionChanged(object? sender, System.Windows.RoutedEventArgs e)
        {
            if (cmbFontSize == null || _isUpdating || rtbEditor == null)
            {
                return;
            }

            if (!_isSelectionUpdatePending)
            {
                _isSelectionUpdatePending = true;
                _ = Dispatcher.InvokeAsync(UpdateToolbarState, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Reads the selection's formatting and writes it into every toolbar part present.
        /// _isUpdating stays set throughout so the combo box and colour handlers do not apply those
        /// values back.
        /// </summary>
        private void UpdateToolbarState()
        {
            // Cleared before the early return so a later selection change can queue a new refresh
            // even if this one exits.
            _isSelectionUpdatePending = false;
            if (cmbFontSize == null || _isUpdating || rtbEditor == null)
            {
                return;
            }

            _isUpdating = true;
            try
            {
                var selection = rtbEditor.Selection;

                // A selection with mixed sizes does not yield a positive double, so the control's
                // FontSize is shown instead.
                var sizeObj = selection.GetPropertyValue(TextElement.FontSizeProperty);
                double sizeDip = sizeObj is double d && d > 0 ? d : FontSize;
                double sizePoints = sizeDip * DipToPoints;
                // Shown in whole points: 14.6667 DIP is 11 pt, and 16 DIP is "12". Math.Round
                // rounds halves to even, so 10.5 shows as "10".
                cmbFontSize.Text = sizePoints > 0 ? System.Math.Round(sizePoints).ToString(CultureInfo.InvariantCulture) : string.Empty;
                _displayedFontSizeText = cmbFontSize.Text;

                if (btnBold != null)
                {
                    var weight = selection.GetPropertyValue(TextElement.FontWeightProperty);
                    btnBold.IsChecked = weight is System.Windows.FontWeight w && w == System.Windows.FontWeights.Bold;
                }
                if (btnItalic != null)
                {
                    var style = selection.GetPropertyValue(TextElement.FontStyleProperty);
                    btnItalic.IsChecked = style is System.Windows.FontStyle fs && fs == System.Windows.FontStyles.Italic;
                }
                if (btnUnderline != null)
                {
                    var decorations = selection.GetPropertyValue(Inline.TextDecorationsProperty);
                    // Underline is detected by checking the selection's decorations for the
                    // standard underline decoration.
                    btnUnderline.IsChecked = decorations is System.Windows.TextDecorationCollection tdc && tdc.Contains(System.Windows.TextDecorations.Underline[0]);
                }

                if (btnAlignLeft != null && btnAlignCenter != null && btnAlignRight != null && btnAlignJustify != null)
                {
                    var alignment = selection.GetPropertyValue(Block.TextAlignmentProperty);
                    // Mixed alignment across paragraphs gives no single TextAlignment, so all four
                    // buttons are cleared.
                    if (alignment is System.Windows.TextAlignment ta)
                    {
                        btnAlignLeft.IsChecked = ta == System.Windows.TextAlignment.Left;
                        btnAlignCenter.IsChecked = ta == System.Windows.TextAlignment.Center;
                        btnAlignRight.IsChecked = ta == System.Windows.TextAlignment.Right;
                        btnAlignJustify.IsChecked = ta == System.Windows.TextAlignment.Justify;
                    }
                    else
                    {
                        btnAlignLeft.IsChecked = false;
                        btnAlignCenter.IsChecked = false;
                        btnAlignRight.IsChecked = false;
                        btnAlignJustify.IsChecked = false;
                    }
                }

                if (btnBullets != null || btnNumbering != null)
                {
                    // The list is looked up once and shared by both buttons. A list with another
                    // marker, such as None, checks neither.
                    var list = FindAncestorList(rtbEditor.Selection);
                    if (btnBullets != null)
                    {
                        btnBullets.IsChecked = list != null && IsBulletList(list);
                    }

                    if (btnNumbering != null)
                    {
                        btnNumbering.IsChecked = list != null && IsNumberingList(list);
                    }
                }

                if (cmbFontFamily != null)
                {
                    var selectedFontObj = selection.GetPropertyValue(TextElement.FontFamilyProperty);
                    // A mixed-font selection falls back to the control's own family.
                    var selectedFf = (selectedFontObj as FontFamily) ?? FontFamily;
                    if (selectedFf != null && _fontFamilyCache != null)
                    {
                        // Selecting the cached instance matches the object in ItemsSource. A font
                        // not in the list clears the selection rather than leaving a stale one.
                        if (_fontFamilyCache.TryGetValue(selectedFf.Source, out var cachedFf))
                        {
                            cmbFontFamily.SelectedItem = cachedFf;
                        }
                        else
                        {
                            cmbFontFamily.SelectedItem = null;
                        }
                    }
                    else
                    {
                        cmbFontFamily.SelectedItem = null;
                    }
                }

                // Only a solid colour updates the property; other brushes leave its previous
                // value.
                var foreObj = selection.GetPropertyValue(TextElement.ForegroundProperty);
                if (foreObj is SolidColorBrush scb)
                {
                    var c = scb.Color;
                    // Written as #AARRGGBB, so opaque red becomes "#FFFF0000". SetCurrentValue
                    // keeps any binding in place.
                    SetCurrentValue(SelectionHexForegroundColorProperty, $"#{c.A:X2}{c.R:X2}{c.G:X2}{c.B:X2}");
                }
            }
            catch (Exception) { }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// Applies the chosen FontFamily to the selection. Skipped while UpdateToolbarState sets
        /// SelectedItem, so syncing the toolbar never restyles text.
        /// </summary>
        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isUpdating || cmbFontFamily == null)
            {
                return;
            }

            if (cmbFontFamily.SelectedItem != null)
            {
                ApplyPropertyValueToSelection(TextElement.FontFamilyProperty, cmbFontFamily.SelectedItem);
            }
        }

        /// <summary>
        /// Does nothing before the template supplies the editor; exceptions from applying the value
        /// are swallowed.
        /// </summary>
        private void ApplyPropertyValueToSelection(DependencyProperty dp, object dpVal)
        {
            try
            {
                rtbEditor?.Selection?.ApplyPropertyValue(dp, dpVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Walks the logical parents from the selection start up to the FlowDocument and returns
        /// the first List. A paragraph inside a ListItem inside a List is found two steps up.
        /// </summary>
        private static System.Windows.Documents.List? FindAncestorList(TextRange selection)
        {
            // The containing Paragraph is preferred; if the start is not in one, its direct parent
            // is used.
            var element = selection.Start.Paragraph ?? selection.Start.Parent;
            while (element != null && element is not FlowDocument)
            {
                if (element is System.Windows.Documents.List list)
                {
                    return list;
                }

                // Only content elements have a logical parent to follow here; anything else ends
                // the walk with no list.
                if (element is FrameworkContentElement fce)
                {
                    element = fce.Parent;
                }
                else
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Marker styles that draw a symbol count as bullets.
        /// </summary>
        private static bool IsBulletList(System.Windows.Documents.List list)
        {
            var marker = list.MarkerStyle;
            return marker == TextMarkerStyle.Box || marker == TextMarkerStyle.Circle || marker == TextMarkerStyle.Disc || marker == TextMarkerStyle.Square;
        }

        /// <summary>
        /// Numeric, letter and Roman-numeral markers count as numbering.
        /// </summary>
        private static bool IsNumberingList(System.Windows.Documents.List list)
        {
            var marker = list.MarkerStyle;
            return marker == TextMarkerStyle.Decimal || marker == TextMarkerStyle.LowerLatin || marker == TextMarkerStyle.UpperLatin || marker == TextMarkerStyle.LowerRoman || marker == TextMarkerStyle.UpperRoman;
        }

        #endregion Logic: Editor <-> Properties
    }
}
