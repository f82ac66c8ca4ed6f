using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fenvanex.Framework.Net.UI.WPF.Controls.Extensions;

namespace Fenvanex.Framework.Net.UI.WPF.Controls.Editors
{
    /// <summary>
    /// TextBox déterminant un entier
    /// </summary>
    public class IntegerTextBox : TextBox
    {
        #region Constructor
        /// <summary>
        /// Constructeur
        /// </summary>
        public IntegerTextBox()
        {
            //Valeur par défaut
            this.SetValue(TextAlignmentProperty, TextAlignment.Right);

            //Gestion Copier/Couper/Coller
            DataObject.AddPastingHandler(this, OnPaste);
            DataObject.AddCopyingHandler(this, OnCopy);
            DataObject.AddSettingDataHandler(this, OnSetting);

            // Each edit restarts the timer, so Validation runs once input pauses for
            // Validation_Tick.
            _validationTimer = new DispatcherTimer();
            _validationTimer.Stop();
            _validationTimer.Tick += new EventHandler(ValidationTimerTick);
            _validationTimer.Interval = _validationTick;
        }
        #endregion

        #region Method (private)
        /// <summary>
        /// Validation avant changement de valeur
        /// </summary>
        private bool Validation()
        {
            if (_valueChanged)
            {
                try
                {
                    int? intValue = null;
                    // Group spaces are removed before parsing with the current culture; a failure
                    // such as a lone "-" or an overflow lands in the catch and rolls back.
                    if (Text.Length > 0) { intValue = int.Parse(TextBoxExtensions.ClearAllSpaces(Text), CultureInfo.CurrentCulture); }
                    // The caret is taken as a count of non-space characters so it can be put back
                    // after reformatting.
                    int lastCursor = TextBoxExtensions.CursorPositionExcludingSpaces(this);
                    //Validation des bornes
                    if (intValue != null)
                    {
                        // Values beyond the bounds are clamped, not refused; with Min greater than
                        // Max, MinValue wins as it is applied last.
                        if (MaxValue != null && intValue != null) { if (intValue.Value > MaxValue.Value) { intValue = MaxValue; } }
                        if (MinValue != null && intValue != null) { if (intValue.Value < MinValue.Value) { intValue = MinValue; } }
                        Text = string.Format(CultureInfo.CurrentCulture, _numberFormatting, intValue.Value);
                    }
                    else { Text = ""; }
                    SelectionStart = TextBoxExtensions.NewCursorPositionExcludingSpaces(this, lastCursor);
                    // Text is written before Value, so ValueChanged formats the same number again
                    // and the text stays equal.
                    Value = intValue;
                    _inputValue = Text;
                }
                catch { Text = _inputValue; }
                _valueChanged = false;
                // True even after a rollback, so callers may raise ValueModified with an unchanged
                // value.
                return true;
            }
            return false;
        }
        /// <summary>
        /// Affichage de valeur
        /// </summary>
        private void DisplayValue()
        {
            if (Value == null) { Text = ""; return; }
            Text = string.Format(CultureInfo.CurrentCulture, _numberFormatting, Value.Value);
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
        /// Forcer l'entrée de texte
        /// </summary>
        /// <param name="inputText">Texte à forcer</param>
        public void ForceTextInput(string inputText)
        {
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
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            if (e.Text.Length == 1)
            {
                // '-' flips the sign wherever the caret is, rather than being inserted, and the
                // caret shifts by one to stay on the same digit.
                if (IsNegativeAvailable && e.Text[0] == '-')
                {
                    if (Text.Length > 0 && Text[0] == '-')
                    {
                        int cursor = SelectionStart;
                        Text = Text[1..Text.Length];
                        if (cursor > 0) { SelectionStart = cursor - 1; }
                        else { SelectionStart = 0; }
                    }
                    else
                    {
                        int cursor = SelectionStart;
                        Text = "-" + Text;
                        SelectionStart = cursor + 1;
                    }
                    _validationTimer.Stop();
                    _validationTimer.Start();
                    _valueChanged = true;
                    e.Handled = true;
                }
                else if (!char.IsDigit(e.Text[0])) { e.Handled = true; }
            }
            if (!e.Handled)
            {
                _validationTimer.Stop();
                _validationTimer.Start();
                _valueChanged = true;
                base.OnTextInput(e);
            }
        }
        /// <summary>
        /// Appuie sur une touche
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                _validationTimer.Stop();
                // _inputValue is updated after validating, so Escape after Enter brings back the
                // committed text.
                if (Validation()) { ValueModified?.Invoke(this, Value); }
                _inputValue = Text;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                Text = _inputValue;
                e.Handled = true;
            }
            //Forcer le changement de texte par effacement ou supr
            else if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                base.OnKeyDown(e);
                _validationTimer.Stop();
                _validationTimer.Start();
                _valueChanged = true;
                return;
            }
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Appuie sur une touche
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            //Forcer le changement de texte par effacement ou supr
            if (e.Key == Key.Delete || e.Key == Key.Back)
            {
                // Here the base OnKeyDown runs from the preview stage, and the event is not marked
                // handled, so OnKeyDown runs for the same key again.
                base.OnKeyDown(e);
                _validationTimer.Stop();
                _validationTimer.Start();
                _valueChanged = true;
                return;
            }
            base.OnPreviewKeyDown(e);
        }
        /// <summary>
        /// Interdiction du drag'n'drop
        /// </summary>
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// [PasteHandler]
        /// </summary>
        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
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
            if ((e as DataObjectEventArgs).IsDragDrop)
            {
                (e as DataObjectEventArgs).CancelCommand();
            }
            _validationTimer.Stop();
            _valueChanged = true;
            _validationTimer.Start();
        }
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
            propertyType: typeof(int?),
            ownerType: typeof(IntegerTextBox),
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
            IntegerTextBox integerTextBox = sender as IntegerTextBox;
            //Met à jour le texte de la zone
            integerTextBox?.DisplayValue();
        }
        /// <summary>
        /// Valeur sélectionnée et entrée dans la textBox
        /// </summary>
        public int? Value
        {
            get => (int?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        /// <summary>
        /// Dependency Property MaxValue
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            name: nameof(MaxValue),
            propertyType: typeof(int?),
            ownerType: typeof(IntegerTextBox),
            typeMetadata: new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                MaxValueChanged, MaxValueCoerceText, true, System.Windows.Data.UpdateSourceTrigger.LostFocus)
        );
        /// <summary>
        /// Propriété forcée avant changement
        /// </summary>
        private static object MaxValueCoerceText(DependencyObject d, object baseValue) => baseValue;
        /// <summary>
        /// Propriété forcée par la mise en place de la valeur
        /// </summary>
        private static void MaxValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            //Boîte de texte contrôlée
            IntegerTextBox integerTextBox = sender as IntegerTextBox;
            //Validation des valeurs
            if (integerTextBox != null)
            {
                if (integerTextBox.MaxValue != null)
                {
                    // A tighter bound clamps the current Value at once, and that change raises
                    // ValueChanged and rebinds.
                    if (integerTextBox.Value != null) { if (integerTextBox.Value.Value > integerTextBox.MaxValue.Value) { integerTextBox.Value = integerTextBox.MaxValue; } }
                }
            }
            //Met à jour le texte de la zone
            integerTextBox?.DisplayValue();
        }
        /// <summary>
        /// Valeur maximum possible entrée
        /// </summary>
        public int? MaxValue
        {
            get => (int?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
        /// <summary>
        /// Dependency Property MinValue
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            name: nameof(MinValue),
            propertyType: typeof(int?),
            ownerType: typeof(IntegerTextBox),
            typeMetadata: new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                MinValueChanged, MinValueCoerceText, true, System.Windows.Data.UpdateSourceTrigger.LostFocus)
        );
        /// <summary>
        /// Propriété forcée avant changement
        /// </summary>
        private static object MinValueCoerceText(DependencyObject d, object baseValue) => baseValue;
        /// <summary>
        /// Propriété forcée par la mise en place de la valeur
        /// </summary>
        private static void MinValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            //Boîte de texte contrôlée
            IntegerTextBox integerTextBox = sender as IntegerTextBox;
            //Validation des valeurs
            if (integerTextBox != null)
            {
                if (integerTextBox.MinValue != null)
                {
                    // A raised lower bound clamps the current Value right away, as MaxValue does.
                    if (integerTextBox.Value != null) { if (integerTextBox.Value.Value < integerTextBox.MinValue.Value) { integerTextBox.Value = integerTextBox.MinValue; } }
                }
            }
            //Met à jour le texte de la zone
            integerTextBox?.DisplayValue();
        }
        /// <summary>
        /// Valeur minimumpossible entrée
        /// </summary>
        public int? MinValue
        {
            get => (int?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }
        /// <summary>
        /// Type de gestionnaire d'évennement pour valeur modifiée
        /// </summary>
        /// <param name="sender">The source of this event</param>
        /// <param name="value">Valeur de l'IntegerBox</param>
        public delegate void HandlerValueModified(object sender, int? value);
        /// <summary>
        /// Gestionnaire d'évennement pour valeur mofidié
        /// </summary>
        public event HandlerValueModified ValueModified;
        /// <summary>
        /// Dependency Property IsNegativeAvailable
        /// </summary>
        public static readonly DependencyProperty IsNegativeAvailableProperty = DependencyProperty.Register(
            name: nameof(IsNegativeAvailable),
            propertyType: typeof(bool),
            ownerType: typeof(IntegerTextBox),
            typeMetadata: new FrameworkPropertyMetadata(
                true,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                IsNegativeAvailableChanged, IsNegativeAvailableCoerceText, true, System.Windows.Data.UpdateSourceTrigger.LostFocus)
        );
        /// <summary>
        /// Propriété forcée avant changement
        /// </summary>
        private static object IsNegativeAvailableCoerceText(DependencyObject d, object baseValue) { if (baseValue == null) { return true; } else { return baseValue; } }
        /// <summary>
        /// Propriété forcée par la mise en place de la valeur
        /// </summary>
        private static void IsNegativeAvailableChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
        }
        /// <summary>
        /// Autorise la saisie de valeurs négatives
        /// </summary>
        public bool IsNegativeAvailable
        {
            get => (bool)GetValue(IsNegativeAvailableProperty);
            set => SetValue(IsNegativeAvailableProperty, value);
        }
        private readonly DispatcherTimer _validationTimer;
        private bool _valueChanged;
        /// <summary>
        /// Dernière valeur entrée
        /// </summary>
        private string _inputValue = "";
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
                _validationTick = value;
                if (_validationTimer != null)
                    _validationTimer.Interval = _validationTick;
            }
        }
        /// <summary>
        /// Format appliqué aux chiffres
        /// </summary>
        private readonly string _numberFormatting = "{0:0}";
        #endregion
    }
}
