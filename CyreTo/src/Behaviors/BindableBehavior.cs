/*
 * Keeps a behavior's BindingContext equal to that of its attached element, so bindings on the
 * behavior resolve against the element's data: it stores the element on attach and copies the
 * context again whenever the element's context changes.
 */
using Xamarin.Forms;

namespace CyreTo.Behaviors
{
	public class BindableBehavior<T> : Behavior<T> where T : BindableObject
	{
		public T AssociatedObject { get; private set; }

		protected override void OnAttachedTo(T visualElement)
		{
			base.OnAttachedTo(visualElement);
			AssociatedObject = visualElement;

			if (visualElement.BindingContext != null)
			{
				BindingContext = visualElement.BindingContext;
			}

			visualElement.BindingContextChanged += OnBindingContextChanged;
		}

		void OnBindingContextChanged(object sender, System.EventArgs e)
		{
			OnBindingContextChanged();
		}

		protected override void OnDetachingFrom(T view)
		{
			view.BindingContextChanged -= OnBindingContextChanged;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			BindingContext = AssociatedObject.BindingContext;
		}
	}
}
