/*
 * Base class for the home page's tab sections. It stores the tab's name, its two icon names and
 * its selection, and derives the shown Icon from them. Every setter ignores an unchanged value, so
 * notifications and the OnIsSelectedChanged hook run only when something really changes.
 * Subclasses override the hook to load data or navigate on selection, calling the base first so
 * that Icon is updated.
 */
using Akavache;
using CyreTo.Contracts.Services.General;
using CyreTo.ViewModels;

namespace CyreTo.Services.Data
{
    /// <summary>
    /// What a tab of the home page's tab view binds: its name, its icon (selectedIcon while
    /// selected, otherwise normalIcon, as HomeViewModel does) and its selection.
    /// </summary>
    public abstract class TabSection : BaseService
    {
        private string name;
        private string normalIcon;
        private string selectedIcon;
        private string icon;
        private bool isSelected;

        protected TabSection(IConnectionService connectionService, IBlobCache cache = null)
            : base(connectionService, cache)
        {
        }

        /// <summary>
        /// Set from outside; subclasses reach the page through it with null checks, for example to
        /// refresh the cart title.
        /// </summary>
        public HomeViewModel homeViewModel { get; set; }

        /// <summary>
        /// Runs whenever the selection or either icon name changes.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            // For example, selecting a tab whose selectedIcon is A and normalIcon is B shows A;
            // deselecting it shows B again.
            Icon = isSelected ? selectedIcon : normalIcon;
        }

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string NormalIcon
        {
            get => normalIcon;
            set
            {
                if (normalIcon != value)
                {
                    normalIcon = value;
                    // Setting an icon name recomputes Icon at once, so the two names can be
                    // assigned in either order and the shown icon still comes out right.
                    OnIsSelectedChanged();
                }
            }
        }

        public string SelectedIcon
        {
            get => selectedIcon;
            set
            {
                if (selectedIcon != value)
                {
                    selectedIcon = value;
                    OnIsSelectedChanged();
                }
            }
        }

        public string Icon
        {
            get => icon;
            set
            {
                // Because of this check, recomputing Icon to the value it already has raises no
                // notification.
                if (icon != value)
                {
                    icon = value;
                    OnPropertyChanged(nameof(Icon));
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    // The field is changed and announced before the virtual hook runs, so an
                    // override already sees the new IsSelected value.
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    OnIsSelectedChanged();
                }
            }
        }
    }
}
