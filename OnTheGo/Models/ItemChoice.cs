/*
 * `ItemChoice` is a selectable named choice. It raises a change notification for `IsSelected`,
 * sorts by `Name`, and treats two instances as equal when their `Id` matches.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BribeRa.Mobile.Helpers.Models;

namespace OnTheGo.Models
{
    public class ItemChoice : ObservableBaseModel, IComparable
    {
        private bool isSelected;

        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// `PropertyChanged` is raised only when the value actually changes, so setting the same
        /// value again notifies nothing.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }
            ItemChoice test = (ItemChoice)obj;
            return Name.CompareTo(test.Name);
        }

        /// <summary>
        /// Only `Id` decides equality; two choices with different names but the same `Id` are
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ItemChoice input = obj as ItemChoice;
            return input != null && input.Id == this.Id && input.Id == this.Id;
        }

        /// <summary>
        /// Built from `Id` alone, matching `Equals`. For example, `Id` 4 gives 91 + 4 = 95.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return 13 * 7 + this.Id.GetHashCode();
            }
        }
    }
}
