using System;
using CyreTo.Controls;

namespace CyreTo.Models
{
    /// <summary>
    /// A side-menu entry; Title is shown and is changed in place on sign-out.
    /// </summary>
    public class DrawerMenuItem : ObservableBase
    {
        private string _title;

        public int Id { get; set; }
        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public string MainTitle { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
