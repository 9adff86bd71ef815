using System;
using Xamarin.Forms;

namespace SellerApp.Code.Control
{
    /// <summary>
    /// Raises LongPressed when the attached button stays pressed for about a second.
    /// </summary>
    public class LongPressBehavior : Behavior<Button>
    {
        private static readonly TimeSpan longPressTime = TimeSpan.FromSeconds(1);

        private int pressCount;

        public event EventHandler LongPressed;

        /// <summary>
        /// The button the behavior is attached to.
        /// </summary>
        public Button Button { get; private set; }

        protected override void OnAttachedTo(Button bindable)
        {
            base.OnAttachedTo(bindable);
            Button = bindable;
            bindable.Pressed += buttonPressed;
            bindable.Released += buttonReleased;
        }

        protected override void OnDetachingFrom(Button bindable)
        {
            bindable.Pressed -= buttonPressed;
            bindable.Released -= buttonReleased;
            Button = null;
            base.OnDetachingFrom(bindable);
        }

        private void buttonPressed(object sender, EventArgs e)
        {
            // Each press gets its own number, so a timer left from an earlier press does nothing.
            var press = ++pressCount;
            Device.StartTimer(longPressTime, () =>
            {
                if (press == pressCount)
                {
                    LongPressed?.Invoke(this, EventArgs.Empty);
                }
                return false;
            });
        }

        private void buttonReleased(object sender, EventArgs e)
        {
            pressCount++;
        }
    }
}
