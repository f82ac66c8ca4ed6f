/*
 * One entry of a grouped directory index: a set of letters or digits, a dash label built from
 * them, and a stacking value. It also offers a prebuilt A–Z list whose first entry holds no
 * letters and whose last entry holds the ten digits.
 */
using System.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public class DirectoryEntryItem : INotifyPropertyChanged
    {
        public List<string> Letters { get; private set; } = new List<string>();

        private readonly int zIndex;
        public int ZIndex { get => zIndex; }

        /// <summary>
        /// Joins the first and last entries with a dash, so ["M","N","O"] gives "M-O" and a single
        /// "A" gives "A-A"; an empty list gives "#".
        /// </summary>
        public string LettersDisplay
        {
            get
            {
                if (Letters.Count != 0) return (Letters?.FirstOrDefault()?.ToString()) + "-" + (Letters?.LastOrDefault()?.ToString());
                else return "#";
            }
        }

        /// <summary>
        /// Builds a new array on each read, with ZIndex falling from 812 to 800. new(812, false,
        /// true) leaves Letters empty and shows "#", the letter entries bind to the params
        /// constructor, and new(800, true) fills in the digits and shows "0-9".
        /// </summary>
        public static IReadOnlyList<DirectoryEntryItem> DefaultAlphabeticalList
        {
            get
            {
                return new DirectoryEntryItem[]
                {
                new(812, false, true),
                new(811, "A", "B"),
                new(810, "C", "D"),
                new(809, "E", "F"),
                new(808, "G", "H"),
                new(807, "I", "J"),
                new(806, "K", "L"),
                new(805, "M", "N", "O"),
                new(804, "P", "Q", "R"),
                new(803, "S", "T"),
                new(802, "U", "V"),
                new(801, "W", "X", "Y", "Z"),
                new(800, true)
                };
            }
        }

        /// <summary>
        /// forNumbers takes precedence over the other arguments; forAll leaves Letters empty, and
        /// characters are used only when both flags are false.
        /// </summary>
        public DirectoryEntryItem(int index, bool forNumbers = false, bool forAll = false, params string[] characters)
        {
            zIndex = index;

            if (forNumbers)
            {
                Letters = new List<string>()
                    {
                        "0",
                        "1",
                        "2",
                        "3",
                        "4",
                        "5",
                        "6",
                        "7",
                        "8",
                        "9",
                    };
            }
            else if (!forAll)
                Letters = characters.ToList<string>();
        }

        public DirectoryEntryItem(int index, params string[] characters)
        {
            zIndex = index;
            Letters = characters.ToList<string>();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void FirePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
