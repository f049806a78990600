// Stand-in for Xamarin.Forms' Android renderers (Xamarin.Forms.Platform.Android): the renderer
// bases the head's renderers derive from, ExportRendererAttribute, ElementChangedEventArgs, ToAndroid, and Platform, which
// creates the renderer registered with ExportRenderer for each element the screen shows.
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>A renderer is itself an Android view (the frame around its native Control).</summary>
    public abstract class ViewRenderer<TView, TNativeView> : AView, IVisualElementRenderer
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            TView oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // Here the base makes the control once an element arrives; in Xamarin.Forms the base
            // does not, and each concrete renderer calls SetNativeControl in its own
            // OnElementChanged.
            if (Control == null && e.NewElement != null)
            {
                SetNativeControl(CreateNativeControl());
            }
        }

        protected virtual TNativeView CreateNativeControl() => default;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer()
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.Switch CreateNativeControl() => new global::Android.Widget.Switch(Context);
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
    }

    public static class Platform
    {
        private static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers =
            new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>The renderer made for an element once shown, or null (none registered or not shown yet).</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement bindable) =>
            s_renderers.TryGetValue(bindable, out IVisualElementRenderer renderer) ? renderer : null;

        /// <summary>As on a device: the registered renderer is made with the activity's context and given the element.</summary>
        internal static void EnsureRenderer(VisualElement element, Context context)
        {
            if (s_renderers.TryGetValue(element, out _))
            {
                return;
            }
            // Made with the (Context) constructor, else the parameterless one; null when none is registered.
            IVisualElementRenderer renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            s_renderers.Add(element, renderer);
            element.IsPlatformEnabled = true;
            renderer?.SetElement(element);
        }
    }
}
