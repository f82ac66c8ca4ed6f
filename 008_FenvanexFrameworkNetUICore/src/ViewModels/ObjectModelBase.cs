/*
 * Observable base object giving view models a logger plus Title, Subtitle, IconKey and IsBusy
 * properties that notify on change; the first three are virtual so subclasses can override them.
 */
using Fenvanex.Framework.Net.Core.Logging;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
    public abstract partial class ObjectModelBase : ObservableObject
    {
        protected readonly IAppLogger Log;
        private string? title;
        private string? subTitle;
        private string? iconKey;

        public virtual string? Title
        {
            get
            {
                return title;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the value actually differs, so
                // reassigning the same title notifies nothing.
                SetProperty(ref title, value);
            }
        }

        public virtual string? Subtitle
        {
            get
            {
                return subTitle;
            }
            set
            {
                SetProperty(ref subTitle, value);
            }
        }

        public virtual string? IconKey
        {
            get
            {
                return iconKey;
            }
            set
            {
                SetProperty(ref iconKey, value);
            }
        }

        [ObservableProperty]
        private bool isBusy;

        public ObjectModelBase(IAppLogger logger)
        {
            Log = logger;
        }

        /// <summary>
        /// Chains to the main constructor with null, so Log is null in instances built this way.
        /// </summary>
        protected ObjectModelBase() : this(null!)
        {
        }
    }
}
