/*
 * Makes views act as the stars of a rating. Each attached behavior adds its own tap recognizer to
 * its view. A tap sets IsStarred on every behavior of the same group, up to and including the
 * tapped one, and clears the rest. Groups live in a static dictionary keyed by GroupName and are
 * updated whenever GroupName changes. Membership is therefore shared by the whole app and lasts
 * until a star's name changes, not until its view is detached.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// One star of a rating, on the grid that draws it. Stars sharing a GroupName form one rating,
    /// in the order they were grouped; a tap stars this star and every star before it, and clears
    /// the ones after it.
    /// </summary>
    public class StarBehavior : Behavior<View>
    {
        /// <summary>
        /// Shared by every instance. A group's list order is the order in which GroupName was set
        /// on its stars, and that order decides which stars count as before the tapped one.
        /// </summary>
        static readonly Dictionary<string, List<StarBehavior>> _groups = new Dictionary<string, List<StarBehavior>>();

        public static readonly BindableProperty GroupNameProperty =
            BindableProperty.Create(nameof(GroupName), typeof(string), typeof(StarBehavior), null, propertyChanged: OnGroupNameChanged);

        public static readonly BindableProperty IsStarredProperty =
            BindableProperty.Create(nameof(IsStarred), typeof(bool), typeof(StarBehavior), false);

        readonly TapGestureRecognizer _tap;

        public StarBehavior()
        {
            _tap = new TapGestureRecognizer();
            // One recognizer per behavior, so the same instance can be added on attach and removed
            // on detach.
            _tap.Tapped += (sender, e) => Star();
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public bool IsStarred
        {
            get { return (bool)GetValue(IsStarredProperty); }
            set { SetValue(IsStarredProperty, value); }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.GestureRecognizers.Add(_tap);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.GestureRecognizers.Remove(_tap);
        }

        void Star()
        {
            // A tap needs GroupName to be set. In a group of five, tapping the third star gives
            // index 2, so stars 0 to 2 become starred and 3 and 4 are cleared.
            var group = _groups[GroupName];
            var index = group.IndexOf(this);
            for (var i = 0; i < group.Count; i++)
            {
                group[i].IsStarred = i <= index;
            }
        }

        static void OnGroupNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var star = (StarBehavior)bindable;
            if (oldValue is string oldGroup)
            {
                // The old name is always found, since this callback added the star under it when
                // that name was set.
                _groups[oldGroup].Remove(star);
            }

            if (newValue is string newGroup)
            {
                if (!_groups.TryGetValue(newGroup, out var group))
                {
                    _groups[newGroup] = group = new List<StarBehavior>();
                }

                // Added at the end, so a star named later ranks after every star already in the
                // group.
                group.Add(star);
            }
        }
    }
}
