using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fenvanex.Framework.Net.UI.WPF.Controls.Extensions;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Editors
{
    /// <summary>
    /// TextBox déterminant un temps
    /// </summary>
    public class DurationTextBox : TextBox
    {
        #region Constructor
        /// <summary>
        /// Constructeur
        /// </summary>
        public DurationTextBox()
        {
            //Valeur par défaut
            Text = "__:__";
            this.SetValue(TextAlignmentProperty, TextAlignment.Right);

            //Gestion Copier/Couper/Coller
            DataObject.AddPastingHandler(this, OnPaste);
            DataObject.AddCopyingHandler(this, OnCopy);
            DataObject.AddSettingDataHandler(this, OnSetting);

            // The timer restarts on every edit, so validation runs only once typing pauses for
            // Validation_Tick (500 ms by default).
            _validationTimer = new DispatcherTimer();
            _validationTimer.Stop();
            _validationTimer.Tick += new EventHandler(ValidationTimerTick);
            _validationTimer.Interval = _validationTick;
        }
        #endregion
        #region Method
        /// <summary>
        /// Validation avant changement de valeur
        /// </summary>
        private bool Validation()
        {
            // Returns true whenever an edit was pending, even if parsing failed and the text was
            // rolled back, so callers raise ValueModified in both cases.
            if (_valueChanged)
            {
                try
                {
                    // Setting Value runs ValueChanged, which reformats Text through DisplayValue
                    // before the lines below run.
                    TimeSpan? newValue = ParseInput();
                    if (newValue != null) { Value = newValue; DisplayValue(); }
                    else { Text = _inputValue; }
                    // _inputValue keeps the last accepted text, and Escape or a failed parse
                    // restores it.
                    _inputValue = Text;
                }
                catch { Text = _inputValue; }
                _valueChanged = false;
                return true;
            }
            return false;
        }
        /// <summary>
        ///Validation de la cohérence temporelle
        /// </summary>
        private TimeSpan? ParseInput()
        {
            //isolation d'une longueur de texte
            string minuteSpanConvert = "";
            string hourSpanConvert;
            // With no separator, all the text counts as hours, so "7" becomes 7 hours.
            if (Text.IndexOf(':') == -1)
            {
                hourSpanConvert = Text;
            }
            else
            {
                hourSpanConvert = Text.Substring(0, Text.IndexOf(':'));
                minuteSpanConvert = Text[(Text.IndexOf(':') + 1)..Text.Length];
            }
            //validation des valeurs
            int? hourValue = null;
            int? minuteValue = null;
            // Placeholder underscores are stripped before parsing, so "_5" reads as 5 and "__"
            // yields no value.
            if (int.TryParse(hourSpanConvert.Replace("_", ""), out int hourConvert)) { hourValue = hourConvert; }
            if (int.TryParse(minuteSpanConvert.Replace("_", ""), out int minuteConvert)) { minuteValue = minuteConvert; }
            //conversion
            if (hourValue != null && minuteValue != null) { return new TimeSpan(hourValue.Value, minuteValue.Value, 0); }
            // When one part is missing, that part counts as zero, so "02:__" gives 2 hours and
            // "__:30" gives 30 minutes.
            if (hourValue != null) { return new TimeSpan(hourValue.Value, 0, 0); }
            if (minuteValue != null) { return new TimeSpan(0, minuteValue.Value, 0); }
            // Null means neither part held a digit, and Validation then puts the old text back.
            return null;
        }
        /// <summary>
        /// Affichage de valeur
        /// </summary>
        private void DisplayValue()
        {
            if (Value == null) { Text = "__:__"; return; }
            int cursor = SelectionStart;
            int length = SelectionLength;
            // Whole days are folded into the hours, so 1 day 3 hours 5 minutes shows as "27:05"
            // and the hours are never capped at 23.
            Text = (Value.Value.Days * 24 + Value.Value.Hours).ToString("D2") + ":" + Value.Value.Minutes.ToString("D2");
            // Writing Text resets the caret, so the earlier selection is put back by hand.
            SelectionStart = cursor;
            SelectionLength = length;
        }
        /// <summary>
        /// TimeOut déclenche la méthode en fonction
        /// </summary>
        private void ValidationTimerTick(object sender, EventArgs e)
        {
            _validationTimer.Stop();
			if (Validation()) { ValueModified?.Invoke(this, Value); }
		}
        #endregion

        #region Overriding
        /// <summary>
        /// Prise de focus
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
        /// Perte de focus
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            _validationTimer.Stop();
			if (Validation()) { ValueModified?.Invoke(this, Value); }
            base.OnLostFocus(e);
        }
        /// <summary>
        /// Changement dans la textBox
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            //Arret du Timer et démarrage d'un nouveau
            _validationTimer?.Stop();
            _validationTimer?.Start();
            //Déclenchement de la validation
            _valueChanged = true;
            base.OnTextChanged(e);
        }
        /// <summary>
        /// Avant l'appui sur une touche
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Delete and Backspace are handled here and marked handled, so the base TextBox never
            // removes the separator.
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                //Mise en place de curseur de caractère
                if (SelectionLength <= 1)
                {
                    int cursor = SelectionStart;
                    //Gestion des supr
                    if (e.Key == Key.Delete && SelectionStart < Text.Length)
                    {
                        // A plain delete removes one character even if it is the ':' separator,
                        // and the parser then treats the rest as hours only.
                        Text = Text.Remove(SelectionStart, 1);
                        SelectionStart = cursor;
                    }
                    //Gestion des efface
                    else if (e.Key == Key.Back && SelectionStart > 0)
                    {
                        Text = Text.Remove(SelectionStart - 1, 1);
                        SelectionStart = cursor - 1;
                    }
                }
                //Gestion Supr pour les zones sélectionnées
                else
                {
                    int cursor = SelectionStart;
                    // A range delete keeps the ':' when the range covered it, so the hours and
                    // minutes stay apart.
                    Text = DeleteSelectionFromDurationText(Text, SelectionStart, SelectionLength);
                    SelectionStart = cursor;
                }
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
        /// <summary>
        /// Appuie sur une touche
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter and Space commit at once. Unlike a timer tick or losing focus, this path does
            // not raise ValueModified.
            if (e.Key == Key.Enter || e.Key == Key.Enter || e.Key == Key.Space)
            {
                _validationTimer.Stop();
                Validation();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape puts back the text from the last focus or last accepted value; the text
                // change then starts another validation.
                Text = _inputValue;
                e.Handled = true;
            }
            //Forcer le changement de texte par effacement ou supr
            else if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // This runs after the preview handler has already edited the text, so it only
                // restarts the debounce.
                base.OnKeyDown(e);
                _validationTimer.Stop();
                _validationTimer.Start();
                _valueChanged = true;
                return;
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Forcer l'entrée de texte
        /// </summary>
        /// <param name="inputText">Texte à forcer</param>
        public void ForceTextInput(string inputText)
        {
            // Empty input is ignored so that a no-op does not start a validation.
            if (inputText.Length > 0)
            {
                TextBoxExtensions.ManualTextInput(this, inputText);
                _validationTimer.Stop();
                _valueChanged = true;
                _validationTimer.Start();
            }
        }
        /// <summary>
        /// Evennement sur input de texte
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string newText = e.Text;
            // Any of ".:,-/" moves the caret to the other zone and is never inserted.
            if (_changeZoneChars.Contains(newText))
            {
                int seperatorPosition = Text.IndexOf(':');
                InputZone inputZone = InputZone.Hours;
                // With the caret right before ':', it is taken as the hours zone and jumps into
                // the minutes.
                if (seperatorPosition != SelectionStart)
                {
                    inputZone = GetCurrentInputZone();
                }
                if (inputZone == InputZone.Hours)
                {
                    if (seperatorPosition != -1) { SelectionStart = seperatorPosition + 1; }
                }
                else
                {
                    SelectionStart = 0;
                }
                e.Handled = true;
            }
            //Changer les heures ou minutes
            else if (_numericChars.Contains(newText))
            {
                //Variable
                string hourText = "";
                string minuteText = "";
                int newCursorPosition = 0;
                //Suppresion d'une sélection avant le textInput
                if (SelectionLength > 0)
                {
                    int cursor = SelectionStart;
                    // A selection is cleared first, so typed digits replace it, as in a normal
                    // text box.
                    Text = DeleteSelectionFromDurationText(Text, SelectionStart, SelectionLength);
                    SelectionStart = cursor;
                }
                //Comportements en dehors du séparateur
                int seperatorPosition = Text.IndexOf(':');
                if (GetCurrentInputZone() == InputZone.Hours)
                {
                    //Securité sur le remplacement de texte
                    if (seperatorPosition != -1) { hourText = Text.Substring(0, seperatorPosition); }
                    // With no separator, minuteText becomes the whole text and hourText stays
                    // empty.
                    try { minuteText = Text[(seperatorPosition + 1)..Text.Length]; }
                    catch { minuteText = ""; }
                    //Gestion du _ à droite
                    if (SelectionStart >= hourText.Length) { hourText += e.Text; }
                    else if (hourText[SelectionStart] == '_')
                    {
                        hourText = hourText.Substring(0, SelectionStart) + e.Text + hourText[(SelectionStart + 1)..hourText.Length];
                    }
                    else { hourText = hourText.Insert(SelectionStart, e.Text); }
                    //Update de la position
                    newCursorPosition = SelectionStart + 1;
                }
                //Comportements à l'intérieur du séparateur
                else
                {
                    //Creation des variables
                    minuteText = Text[(seperatorPosition + 1)..Text.Length];
                    try { hourText = Text.Substring(0, seperatorPosition); }
                    catch { hourText = "__"; }
                    // The offset from the separator gives the minute digit: 1 is the first, 2 the
                    // second, 3 past the end.
                    switch (SelectionStart - seperatorPosition) //Position 0 n'existe pas :
                    {
                        case 0:
                        case 1: //Lors du traitement du premier caractère
                            // Each minute branch keeps the minutes at two characters or fewer,
                            // dropping a digit when needed.
                            if (minuteText.Length < 2) { minuteText = e.Text + minuteText; }
                            else if (minuteText[0] == '_') { minuteText = e.Text + minuteText[1]; }
                            else if (minuteText[1] == '_') { minuteText = e.Text + minuteText[0]; }
                            else { minuteText = e.Text + minuteText[1]; }
                            newCursorPosition = seperatorPosition + 2;
                            break;
                        case 2: //Lors du traitement de la seconde zone
                            if (minuteText.Length < 2)
                            {
                                minuteText = minuteText + e.Text;
                                newCursorPosition = seperatorPosition + 3;
                            }
                            else if (minuteText[1] == '_')
                            {
                                minuteText = minuteText[0] + e.Text;
                                newCursorPosition = seperatorPosition + 3;
                            }
                            else if (minuteText[0] == '_')
                            {
                                minuteText = e.Text + minuteText[1];
                                newCursorPosition = seperatorPosition + 2;
                            }
                            else
                            {
                                minuteText = minuteText[0] + e.Text;
                                newCursorPosition = seperatorPosition + 3;
                            }
                            break;
                        case 3:
                            if (minuteText[0] == '_')
                            {
                                minuteText = minuteText[1] + e.Text;
                                newCursorPosition = seperatorPosition + 3;
                            }
                            else
                            {
                                minuteText = minuteText[0] + e.Text;
                                newCursorPosition = seperatorPosition + 3;
                            }
                            break;
                        default:
                            minuteText = "";
                            break;
                    }
                    //Validation de l'incrementation heure
                    if (int.TryParse(minuteText.Replace("_", ""), out int minutes))
                    {
                        // Minutes of 60 or more spill into the hours, so "01:75" becomes "02:15"
                        // and empty hours become "01".
                        if (minutes >= 60)
                        {
                            minuteText = (minutes - 60).ToString("D2");
                            if (int.TryParse(hourText.Replace("_", ""), out int hours)) { hours++; hourText = hours.ToString("D2"); }
                            else { hourText = "01"; }
                        }
                    }
                }
                //Affectation des dates
                Text = hourText + ":" + minuteText;
                //Mise à jour du curseur
                SelectionStart = newCursorPosition;
                e.Handled = true;
            }
            //Tout ce qui n'est pas un caracère num et ne gère pas les zones
            else { e.Handled = true; }
            // The base runs even when handled, but the handled flag means the base inserts
            // nothing.
            base.OnPreviewTextInput(e);
        }
        /// <summary>
        /// Déterminer la zone active de travail
        /// </summary>
        /// <returns>retourne la zone active en fonction de la position du curseur</returns>
        private InputZone GetCurrentInputZone()
        {
            // Every branch here returns Hours; only a caret past ':' gives Minutes.
            int seperator = Text.IndexOf(':');
            InputZone inputZone = InputZone.Hours;
            if (seperator == -1) { inputZone = InputZone.Hours; }
            else if (SelectionStart <= seperator)
            {
                switch (seperator)
                {
                    case 0: //Pas d'heure
                        inputZone = InputZone.Hours;
                        break;
                    case 1: //Un seul caractère d'heure
                        inputZone = InputZone.Hours;
                        break;
                    case 2: //Deux caractères d'heure
                        if (SelectionStart < 2) { inputZone = InputZone.Hours; break; }
                        if (Text[..2].Contains('_')) { inputZone = InputZone.Hours; break; }
                        inputZone = InputZone.Hours;
                        break;
                }
            }
            else { inputZone = InputZone.Minutes; }
            return inputZone;
        }
        /// <summary>
        /// Deleting selected text
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="selectionStart">Selection Start</param>
        /// <param name="selectionLength">Selection Length</param>
        /// <returns>Selected text deleted</returns>
        private static string DeleteSelectionFromDurationText(string text, int selectionStart, int selectionLength)
        {
            string newvalue;
            //Recuperation des caractères sélectionnés
            string selectedValue = text.Substring(selectionStart, selectionLength);
            //Controle de la presence du séparateur dans les caractère sélectionnés
            if (selectedValue.Contains(':'))
            {
                newvalue = text[..selectionStart] + ":" + text[(selectionStart + selectionLength)..];
            }
            else
            {
                newvalue = text[..selectionStart] + text[(selectionStart + selectionLength)..];
            }
            return newvalue;
        }
        /// <summary>
        /// Interdiction du drag'n'drop
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            // Drops are refused outright, and the paste and copy handlers also cancel any drag
            // operation.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// Gestion de paste
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Keyboard pastes go through unfiltered, so any text can land here; validation after
            // the pause rolls back what fails to parse.
            if (e.IsDragDrop)
            {
                e.CancelCommand();
            }
            _validationTimer.Stop();
            _valueChanged = true;
            _validationTimer.Start();
        }
        /// <summary>
        /// Gestion de copy
        /// </summary>
        private void OnCopy(object sender, DataObjectCopyingEventArgs e)
        {
            // Copy changes nothing, yet it still flags a change, so a later pause runs validation
            // and raises ValueModified.
            if ((e as DataObjectEventArgs).IsDragDrop)
            {
                (e as DataObjectEventArgs).CancelCommand();
            }
            _validationTimer.Stop();
            _valueChanged = true;
            _validationTimer.Start();
        }
        /// <summary>
        /// Gestion des cut et
        /// souris en dehors et enregistrement
        /// </summary>
        private void OnSetting(object sender, DataObjectSettingDataEventArgs e)
        {
            if ((e as DataObjectEventArgs).IsDragDrop)
            {
                (e as DataObjectEventArgs).CancelCommand();
            }
            _validationTimer.Stop();
            _valueChanged = true;
            _validationTimer.Start();
        }
        #endregion

        #region Dependency Properties (R/W)
        /// <summary>
        /// Dependency Property Value
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            name: nameof(Value),
            propertyType: typeof(TimeSpan?),
            ownerType: typeof(DurationTextBox),
            typeMetadata: new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                ValueChanged, ValueCoerceText, true, System.Windows.Data.UpdateSourceTrigger.LostFocus)
        );
        /// <summary>
        /// Propriété forcée avant changement
        /// </summary>
        private static object ValueCoerceText(DependencyObject d, object baseValue) => baseValue;
        /// <summary>
        /// Propriété forcée par la mise en place de la valeur
        /// </summary>
        private static void ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            //Boîte de texte contrôlée
            DurationTextBox durationTextBox = sender as DurationTextBox;
            //Met à jour le texte
            durationTextBox?.DisplayValue();
        }
        /// <summary>
        /// Valeur sélectionnée et entrée dans la textBox
        /// </summary>
        public TimeSpan? Value
        {
            get => (TimeSpan?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        /// <summary>
        /// Gestionnaire d'évennement pour valeur mofidié
        /// </summary>
        public event HandlerValueModified ValueModified;
        /// <summary>
        /// Type de gestionnaire d'évennement pour valeur modifiée
        /// </summary>
        /// <param name="sender">The source of this event</param>
        /// <param name="Valeur">Valeur</param>
        public delegate void HandlerValueModified(object sender, TimeSpan? Valeur);
        #endregion

        #region Enum
        /// <summary>
        /// Heures et minutes
        /// </summary>
        private enum InputZone
        {
            /// <summary>
            /// Heure
            /// </summary>
            Hours,
            /// <summary>
            /// Minute
            /// </summary>
            Minutes,
        }
        #endregion

        #region Field
        private readonly DispatcherTimer _validationTimer;
        private bool _valueChanged;
        /// <summary>
        /// Dernière valeur entrée
        /// </summary>
        private string _inputValue = "";
        /// <summary>
        /// Caractère autorisé à l'entrée
        /// </summary>
        private readonly string _numericChars = "0123456789";
        /// <summary>
        /// Signe de changement de zone
        /// </summary>
        private readonly string _changeZoneChars = ".:,-/";
        /// <summary>
        /// Champs timer
        /// </summary>
        private TimeSpan _validationTick = new(0, 0, 0, 0, 500);
        /// <summary>
        /// Délai avant action sur changement de la valeur
        /// </summary>
        public TimeSpan Validation_Tick
        {
            get => _validationTick;
            set
            {
                // Applied right away to the timer, so it also changes a countdown already running.
                _validationTick = value;
                if (_validationTimer != null)
                    _validationTimer.Interval = _validationTick;
            }
        }
        #endregion
    }
}
