/*
 * Edits a time of day as a five-character "HH:MM" mask in a WPF TextBox, with '_' marking empty
 * digits and "__:__" standing for no value. The preview key and text-input handlers rewrite the
 * whole mask themselves, so the TextBox never inserts or deletes characters on its own, and their
 * position cases assume the colon sits at index 2. Each text change and each paste, copy or
 * set-data event restarts a DispatcherTimer. When it fires, or when focus leaves, the text is
 * parsed and only its hour and minute are written into Value, keeping Value's date or today's
 * date. Writing Value reformats the text through the property callback, and ValueModified is
 * raised after each timer tick or focus loss.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Editors;

public class TimeTextBox : TextBox
{
    #region "Déclarations privées"
    /// <summary>
    /// Signature of ValueModified; the second argument is Value as it stands after validation,
    /// which may be null.
    /// </summary>
    public delegate void HandlerValueModified(object sender, DateTime? Valeur);
    public event HandlerValueModified ValueModified;

    /// <summary>
    /// Value defaults to null, binds two-way by default and pushes to its source on LostFocus;
    /// every change, whether from a binding or from Validation, runs ValueChanged to redraw the
    /// text.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(TimeTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Journal | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValueChanged, ValueCoerceText, true, System.Windows.Data.UpdateSourceTrigger.LostFocus));
    /// <summary>
    /// Text captured when focus arrives, put back by Escape and by a failed parse; Validation
    /// empties it afterwards, so it holds the focus-time text only until the first validation.
    /// </summary>
    string _inputValue = "";
    /// <summary>
    /// A single typed character is checked against this set to decide whether it is a digit to
    /// place in the mask.
    /// </summary>
    private readonly string _numericChars = "0123456789";
    /// <summary>
    /// Typing any of these separators moves the caret between the hour and minute halves instead of
    /// inserting a character.
    /// </summary>
    private readonly string _changeZoneChars = ".:,-/";
    /// <summary>
    /// Half of the mask that a typed digit is written into.
    /// </summary>
    private enum InputZone
    {
        Hours,
        Minutes
    }
    /// <summary>
    /// Debounce timer: each edit restarts it, so Validation runs once the input has been idle for
    /// Validation_Tick.
    /// </summary>
    private readonly DispatcherTimer _validationTimer;
    /// <summary>
    /// Set by every edit and cleared only when focus arrives; while it is false Validation leaves
    /// Value and Text alone.
    /// </summary>
    private bool _valueChanged = false;





    #endregion
    #region "Nouvelles propriétés"
    private static object ValueCoerceText(DependencyObject d, object baseValue)
    {
        // Valeur par défaut, la valeur envoyé par le binding est conservé
        return baseValue;
    }

    /// <summary>
    /// Runs for every Value change, so bound or programmatic updates appear as "HH:MM" or the empty
    /// mask.
    /// </summary>
    private static void ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        if (sender is TimeTextBox ctrl)
        {
            ctrl.DisplayValue();
        }
    }

    public DateTime? Value
    {
        get { return (DateTime?)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }

    /// <summary>
    /// Default idle delay of 500 ms before typed input is validated.
    /// </summary>
    private TimeSpan _validationTick = new TimeSpan(0, 0, 0, 0, 500);
    public TimeSpan Validation_Tick
    {
        get
        {
            return _validationTick;
        }
        set
        {
            // The timer picks up the new interval straight away.
            _validationTick = value;
            if (_validationTimer != null)
            {
                _validationTimer.Interval = _validationTick;
            }
        }
    }
    #endregion
    #region "Constructeur"
    /// <summary>
    /// The three DataObject handlers send paste, copy and drag data through the same timer restart
    /// as typing; the timer starts stopped, and only an edit or one of those handlers starts it.
    /// </summary>
    public TimeTextBox()
    {
        _validationTimer = new DispatcherTimer();
        DataObject.AddPastingHandler(this, OnPaste);
        DataObject.AddCopyingHandler(this, OnCopy);
        DataObject.AddSettingDataHandler(this, OnSetting);
        _validationTimer.Stop();
        _validationTimer.Tick += ValidationTimerTick;
        _validationTimer.Interval = _validationTick;
    }
    #endregion
    #region "Fonctions de validation"
    /// <summary>
    /// Commits the typed time. Only hour and minute come from the text: the date is kept from
    /// Value, or taken as today when Value is null, and seconds become zero. Text that does not
    /// parse or is out of range restores the focus-time snapshot instead. It returns true on every
    /// path, so its callers always raise ValueModified.
    /// </summary>
    private bool Validation()
    {
        if (_valueChanged)
        {
            DateTime? inputTime = ParseInput();
            if (inputTime != null)
            {
                if (!Value.HasValue)
                {
                    Value =
                        new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                }

                // Example: the text "14:3_" with an existing Value keeps that day and sets the
                // time to 14:03:00.
                Value =
                    new DateTime(Value.Value.Year, Value.Value.Month, Value.Value.Day, (inputTime.Value.Hour), inputTime.Value.Minute, 0);
                // Called explicitly because assigning an equal Value raises no change callback,
                // yet the text may still need normalising, e.g. "9_:__" into "09:00".
                DisplayValue();
            }
            else
            {
                // Writing Text here passes through OnTextChanged, which sets _valueChanged and
                // restarts the timer.
                Text = _inputValue;
            }
        }
        _inputValue = "";
        return true;
    }
    /// <summary>
    /// Splits at the first colon, drops '_' placeholders and parses each half. A half that does not
    /// parse counts as zero; if neither parses, or the hour is outside 0-23 or the minute outside
    /// 0-59, the result is null. The fixed date only carries hour and minute. Example: "7_:_5"
    /// gives 07:05, while "25:00" gives null.
    /// </summary>
    private DateTime? ParseInput()
    {
        DateTime? resu;
        int pos = Text.IndexOf(':');
        string heure;
        string minute = "";
        if ((pos == -1))
        {
            heure = Text;
        }
        else
        {
            heure = Text.Substring(0, pos);
            minute = Text[(pos + 1)..];
        }

        int? nheure =null;
        if ((int.TryParse(heure.Replace("_", ""), out var result)))
        {
            nheure = result;
        }

        int? nminute =null;
        if ((int.TryParse(minute.Replace("_", ""), out var minuteResult)))
        {
            nminute = minuteResult;
        }

        if ((nheure.HasValue && (nheure.Value < 0 || nheure.Value > 23)) || (nminute.HasValue && (nminute.Value < 0 || nminute.Value > 59)))
        {
            return null;
        }

        if (nheure.HasValue && nminute.HasValue)
        {
            resu = new DateTime(2000, 1, 1, nheure.Value, nminute.Value, 0);
        }
        else if (nheure.HasValue)
        {
            resu = new DateTime(2000, 1, 1, nheure.Value, 0, 0);
        }
        else if (nminute.HasValue)
        {
            resu = new DateTime(2000, 1, 1, 0, nminute.Value, 0);
        }
        else
        {
            resu = null;
        }

        return resu;
    }
    #endregion
    #region "Affichage"
    /// <summary>
    /// The selection is saved and restored around the Text assignment so that reformatting does not
    /// move the caret.
    /// </summary>
    private void DisplayValue()
    {
        if (Value.HasValue)
        {
            int selectionStart = SelectionStart;
            int selectionLength = SelectionLength;
            // D2 pads each part to two digits, so the text is always five characters, e.g. 9:05
            // becomes "09:05".
            Text = Value.Value.Hour.ToString("D2") + ":" + Value.Value.Minute.ToString("D2");
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
        }
        else
        {
            Text = "__:__";
        }
    }

    #endregion
    #region "Redéfinitions"
    /// <summary>
    /// Stopping first makes each countdown fire once; the next edit starts it again.
    /// </summary>
    private void ValidationTimerTick(object sender, EventArgs e)
    {
        _validationTimer.Stop();
        // Remonter l'information d'un changement vers les bindings

        if (Validation())
        {
            ValueModified?.Invoke(this, this.Value);
        }
    }
    /// <summary>
    /// Clears the pending-edit flag and snapshots the text for Escape. SelectAll puts the selection
    /// start at 0, where the first typed digit lands.
    /// </summary>
    protected override void OnGotFocus(RoutedEventArgs e)
    {
        _validationTimer.Stop();
        _valueChanged = false;
        _inputValue = Text;
        SelectAll();
        base.OnGotFocus(e);
    }
    /// <summary>
    /// Validates immediately rather than waiting for the timer, so the value is committed before
    /// the base handler runs.
    /// </summary>
    protected override void OnLostFocus(RoutedEventArgs e)
    {
        _validationTimer.Stop();

        // Remonter l'information d'un changement vers les bindings
        if (Validation() )
        {
            ValueModified?.Invoke(this, this.Value);
        }
        base.OnLostFocus(e);
    }
    /// <summary>
    /// Stop then Start resets the countdown, so validation happens Validation_Tick after the last
    /// change rather than the first; programmatic Text writes also pass through here.
    /// </summary>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
        
        _validationTimer.Stop();
        _validationTimer.Start();
        _valueChanged = true;
        base.OnTextChanged(e);
    }
    /// <summary>
    /// Space, Delete and Backspace never remove characters. They overwrite positions with '_' so
    /// the text keeps the "HH:MM" layout, and they are marked handled so the TextBox does not act
    /// on them itself.
    /// </summary>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        if ((e.Key == Key.Space | e.Key == Key.Delete))
        {
            // With a bare caret or a one-character selection, the character at the caret is
            // cleared and the caret steps right, skipping the colon. Example: "12:34" with the
            // caret at 2 becomes "12:_4" with the caret at 4. With the caret at 5 no case matches
            // and the key is only swallowed.
            if ((SelectionLength <= 1))
            {
                switch (SelectionStart)
                {
                    case 0:
                        Text = "_" + (Text.Length > 0 ? Text[1..] : "");
                        SelectionStart = 1;
                        break;
                    case 1:
                        Text = $"{Text[0]}_" + Text[2..];
                        SelectionStart = 2;
                        break;
                    case 2:
                        Text = (Text[..3]+ "_" + (Text.Length > 4 ? Text[4].ToString() : ""));
                        SelectionStart = 4;
                        break;
                    case 3:
                        Text = (Text[..3] + "_" + (Text.Length > 4 ? Text[4].ToString() : ""));
                        SelectionStart = 4;
                        break;
                    case 4:
                        Text = Text[..4] + "_";
                        SelectionStart = 5;
                        break;
                }
            }
            else
            {
                // For longer selections the selected digits become '_', the colon is kept and the
                // caret goes to the selection start. Example: start 1 and length 3 on "12:34" give
                // "1_:_4". Combinations not listed leave the text unchanged.
                switch (SelectionStart)
                {
                    case 0:
                        switch (SelectionLength)
                        {
                            case 2:
                                Text = "__" + Text[2..5];
                                SelectionStart = 0;
                                break;
                            case 3:
                                Text = "__" + Text[2..5];
                                SelectionStart = 0;
                                break;
                            case 4:
                                Text = "__:_" + Text[4];
                                SelectionStart = 0;
                                break;
                            case 5:
                                Text = "__:__";
                                SelectionStart = 0;
                                break;
                        }
                        break;
                    case 1:
                        switch (SelectionLength)
                        {
                            case 2:
                                Text = $"{Text[0]}_" + Text[2..5];
                                SelectionStart = 1;
                                break;
                            case 3:
                                Text = $"{Text[0]}_:_{Text[4]}";
                                SelectionStart = 1;
                                break;
                            case 4:
                                Text = $"{Text[0]}_:__";
                                SelectionStart = 1;
                                break;
                        }
                        break;
                    case 2:
                        switch (SelectionLength)
                        {
                            case 2:
                                Text = Text[..3] + "_" + Text[4];
                                SelectionStart = 3;
                                break;
                            case 3:
                                Text = Text[..3] + "__";
                                SelectionStart = 3;
                                break;
                        }
                        break;
                    case 3:
                        // From the first minute digit, any longer selection clears both minute
                        // digits.
                        Text = Text[..3] + "__";
                        SelectionStart = 3;
                        break;
                }
            }

            e.Handled = true;
        }
        else if (e.Key == Key.Back)
        {

            // Backspace clears the character before the caret and moves the caret left. From caret
            // 3 it jumps over the colon, so "12:34" becomes "1_:34" with the caret at 1. The
            // switch looks only at SelectionStart, and caret 0 does nothing.
            switch (SelectionStart)
            {
                case 1:
                    Text = "_" + Text[1..];
                    SelectionStart = 0;
                    break;
                case 2:
                    Text = $"{Text[0]}_" + Text[2..];
                    SelectionStart = 1;
                    break;
                case 3:
                    Text = $"{Text[0]}_" + Text[2..];
                    SelectionStart = 1;
                    break;
                case 4:
                    Text = (Text[..3]+ "_" + (Text.Length > 4 ? Text[4].ToString() : ""));
                    // Clears the first minute digit and leaves the caret just before the colon.
                    SelectionStart = 2;
                    break;
                case 5:
                    Text = Text[..4] + "_";
                    SelectionStart = 4;
                    break;
            }
            e.Handled = true;
        }
        base.OnPreviewKeyDown(e);
    }
    /// <summary>
    /// Chooses the half for a typed digit from the caret and the colon position. With no colon, or
    /// with the caret before the colon, it is Hours; with the caret after the colon it is Minutes.
    /// </summary>
    private InputZone GetCurrentInputZone()
    {
        int pos = Text.IndexOf(':');
        InputZone zone = InputZone.Hours;
        if ((pos == -1))
        {
            zone = InputZone.Hours;
        }
        else
        {
            if ((SelectionStart <= pos))
            {
                switch (pos)
                {
                    case 0:
                        zone = InputZone.Hours;
                        break;
                    case 1:
                        zone = InputZone.Hours;
                        break;
                    case 2:
                        // A caret on the colon counts as Minutes only once both hour digits are
                        // filled, so "12:__" at caret 2 moves on to the minutes while "1_:__"
                        // keeps filling the hours.
                        if ((SelectionStart < 2))
                        {
                            zone = InputZone.Hours;
                        }
                        else if (!(Text[..2].Contains('_')))
                        {
                            zone = InputZone.Minutes;
                        }
                        else
                        {
                            zone = InputZone.Hours;
                        }
                        break;
                }
            }
            else
            {
                zone = InputZone.Minutes;
            }
        }

        return zone;
    }

    /// <summary>
    /// Enter, Return and Space validate at once without waiting for the timer; unlike a tick or a
    /// focus loss, this path raises no ValueModified. Escape restores the text captured at focus.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if ((e.Key == Key.Enter | e.Key == Key.Return | e.Key == Key.Space))
        {
            _validationTimer.Stop();
            Validation();
            e.Handled = true;
        }
        else if (e.Key == Key.Escape)
        {
            Text = _inputValue;
            e.Handled = true;
        }
        else if (e.Key == Key.Delete | e.Key == Key.Back)
        {
            // The base handler runs first, then the countdown restarts and the change is flagged.
            base.OnKeyDown(e);
            _validationTimer.Stop();
            _validationTimer.Start();
            _valueChanged = true;
            return;
        }
        base.OnKeyDown(e);
    }
    /// <summary>
    /// Every typed character is marked handled, so the TextBox inserts nothing itself; a digit is
    /// placed by rebuilding the whole text.
    /// </summary>
    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        string typedText = e.Text;
        // Separators toggle the half: from Hours the caret jumps just past the colon, and from
        // Minutes it goes back to 0. A caret on the colon counts as Hours here, so it always jumps
        // forward. Example: "12:34" with the caret at 1 and '.' typed moves the caret to 3.
        if ((_changeZoneChars.Contains(typedText)))
        {
            int pos = Text.IndexOf(':');
            InputZone zone = InputZone.Hours;
            if ((pos != SelectionStart))
            {
                zone = GetCurrentInputZone();
            }
            if ((zone == InputZone.Hours))
            {
                if ((pos != -1))
                {
                    SelectionStart = (pos + 1);
                }
            }
            else
            {
                SelectionStart = 0;
            }
            e.Handled = true;
        }
        else if ((_numericChars.Contains(typedText)))
        {
            string hours = "";
            string minutes = "";
            int newCaret = 0;
            int pos = Text.IndexOf(':');

            //  Validation de la saisie
            if ((GetCurrentInputZone() == InputZone.Hours))
            {
                //  Saisie des heures
                string tmEntree = "";
                if ((pos != -1))
                {
                    tmEntree = Text.Substring(0, pos);
                }

                try
                {
                    minutes = Text[(pos + 1)..];
                }
                catch (Exception)
                {
                    minutes = "";
                }

                // Caret 0 writes the first hour digit and keeps the second; caret 1 writes the
                // second. Example: "__:__" at caret 0 and typing 1 gives "1_:__" with the caret at
                // 1, then 5 gives "15:__" with the caret at 2, after which GetCurrentInputZone
                // moves on to the minutes.
                switch (SelectionStart)
                {
                    case 0:
                        if (tmEntree.Length < 2)
                        {
                            hours = e.Text + tmEntree;
                        }
                        else
                        {
                            hours = e.Text + tmEntree[1];
                        }
                        newCaret = 1;
                        break;
                    case 1:
                        if (tmEntree.Length < 2)
                        {
                            hours = tmEntree + e.Text;
                        }
                        else
                        {
                            hours = tmEntree[0] + e.Text;
                        }
                        newCaret = 2;
                        break;
                    case 2:
                        // Caret 2 is still in Hours only while an hour digit is '_'. The digit
                        // fills the empty second place, or the lone second digit shifts left and
                        // the new digit follows it.
                        if (tmEntree[1] == '_')
                        {
                            hours = tmEntree[0] + e.Text;
                            newCaret = 2;
                        }
                        else if (tmEntree[0] == '_')
                        {
                            hours = tmEntree[1] + e.Text;
                            newCaret = 2;
                        }
                        break;
                }
                // Hours above 23 are clamped; for example, typing 9 at caret 0 of "_5:__" gives
                // "95", which is stored as "23".
                if ((int.TryParse(hours.Replace("_", ""), out var heuresResult) && heuresResult > 23))
                {
                    hours = "23";
                }
            }
            else
            {
                //  Saisie des minutes
                string tmMinutes = Text[(pos + 1)..];
                try
                {
                    hours = Text[..pos];
                }
                catch (Exception)
                {
                    hours = "__";
                }

                // Caret offset from the colon: 0 or 1 writes the first minute digit, 2 the second,
                // and 3 (the end of the text) replaces the second.
                switch (SelectionStart - pos)
                {
                    case 0:
                    case 1:
                        // The old first digit moves to second place only when the second place was
                        // empty; otherwise the second digit is kept. Example: "12:__" at caret 2
                        // or 3 and typing 4 give "12:4_" with the caret at 4.
                        if (tmMinutes.Length < 2)
                        {
                            minutes = e.Text + tmMinutes;
                        }
                        else if (tmMinutes[0] == '_')
                        {
                            minutes = e.Text + tmMinutes[1];
                        }
                        else if (tmMinutes[1] == '_')
                        {
                            minutes = e.Text + tmMinutes[0];
                        }
                        else
                        {
                            minutes = e.Text + tmMinutes[1];
                        }

                        newCaret = (pos + 2);
                        break;
                    // Fills the second place. When only the second place is filled, the digit goes
                    // in front of it and the caret stays on the second place.
                    case 2:
                        if (tmMinutes.Length < 2)
                        {
                            minutes = tmMinutes + e.Text;
                            newCaret = (pos + 3);
                        }
                        else if (tmMinutes[1] == '_')
                        {
                            minutes = tmMinutes[0] + e.Text;
                            newCaret = (pos + 3);
                        }
                        else if (tmMinutes[0] == '_')
                        {
                            minutes = e.Text + tmMinutes[1];
                            newCaret = (pos + 2);
                        }
                        else
                        {
                            minutes = tmMinutes[0] + e.Text;
                            newCaret = (pos + 3);
                        }
                        break;
                    // At the end of the text the digit becomes the second minute and the first is
                    // kept; when the first is '_', the lone second digit moves up.
                    case 3:
                        if (tmMinutes[0] == '_')
                        {
                            minutes = tmMinutes[1] + e.Text;
                            newCaret = (pos + 3);
                        }
                        else
                        {
                            minutes = tmMinutes[0] + e.Text;
                            newCaret = (pos + 3);
                        }
                        break;
                }

                // Minutes of 60 or more carry into the hour: "10:7_" plus 5 gives "75", so the
                // text becomes "11:15". Past 23 the result is clamped to 23:59, and with no
                // readable hour the hour becomes 01.
                if ((int.TryParse(minutes.Replace("_", ""), out var minutesResult) && minutesResult >= 60))
                {
                    minutes = ((minutesResult -60)).ToString("D2");
                    if ((int.TryParse(hours.Replace("_",""), out var hourResult)))
                    {
                        hourResult++;
                        if ((hourResult > 23))
                        {
                            hourResult = 23;
                            minutes = "59";
                        }

                        hours = hourResult.ToString("D2");
                    }
                    else
                    {
                        hours = "01";
                    }
                }
            }

            // Rebuilds the text from both halves; the assignment reaches OnTextChanged and
            // restarts the validation countdown.
            Text = hours + ":" + minutes;
            SelectionStart = newCaret;
            e.Handled = true;
        }
        else
        {
            // Letters and any other input are swallowed.
            e.Handled = true;
        }

        base.OnPreviewTextInput(e);
    }
    protected override void OnPreviewDragOver(DragEventArgs e)
    {
        // prevent dropping
        e.Effects = DragDropEffects.None;
        // Dropping onto the control is refused.
        e.Handled = true;
    }
    private void OnPaste(object sender, DataObjectPastingEventArgs e)
    {
        // Drag-and-drop data is cancelled. A clipboard paste goes ahead and, like the copy and
        // set-data handlers below, restarts the validation countdown and flags a change.
        if (e.IsDragDrop)
        {
            e.CancelCommand();
        }
        _validationTimer.Stop();
        _valueChanged = true;
        _validationTimer.Start();

    }
    private void OnCopy(object sender, DataObjectCopyingEventArgs e)
    {
        if (e.IsDragDrop)
        {
            e.CancelCommand();
        }
        _validationTimer.Stop();
        _valueChanged = true;
        _validationTimer.Start();
    }
    private void OnSetting(object sender, DataObjectSettingDataEventArgs e)
    {
        if (e.IsDragDrop)
        {
            e.CancelCommand();
        }
        _validationTimer.Stop();
        _valueChanged = true;
        _validationTimer.Start();
    }
    #endregion
}
