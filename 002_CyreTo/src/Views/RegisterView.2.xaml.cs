using System;
using System.Linq;
using CyreTo.ViewModels;
using Telerik.XamarinForms.InputControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.Reactive.Threading.Tasks;
using AppContext = CyreTo.Utilities.AppContext;

namespace CyreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterView : ContentPage
    {
        public RegisterView()
        {
            // Must run first, since named elements such as mainLayout and UserSignUpValidation are
            // null until the XAML is loaded.
            __InitComponentRuntime();

            NavigationPage.SetHasNavigationBar(this, false);
            mainLayout.Padding = new Thickness(this.Height * 0.095, this.Width * 0.095);
            // Keys come from nameof on Theme properties, so renaming one renames the resource key
            // it must match.
            base.SetDynamicResource(BackgroundProperty, nameof(AppContext.Instance.Theme.RootAbsoluteLayoutStyle));
            LoginUserRuleValidationText.SetDynamicResource(Label.TextColorProperty, nameof(AppContext.Instance.Theme.ErrorColor));

            ToolbarItem toolbarItem = new ToolbarItem();
            toolbarItem.SetDynamicResource(ToolbarItem.TextProperty, nameof(AppContext.Instance.Theme.CloseText));
            toolbarItem.SetDynamicResource(ToolbarItem.TextColorProperty, nameof(AppContext.Instance.Theme.AppTextColor));

            this.ToolbarItems.Add(toolbarItem);
            // First() is only this item while the toolbar holds nothing else; binding to Theme
            // makes CloseRegistration resolve as a Theme property.
            this.ToolbarItems.First().BindingContext = AppContext.Instance.Theme;
            this.ToolbarItems.First().SetBinding(MenuItem.CommandProperty, $"{nameof(AppContext.Instance.Theme.CloseRegistration)}");

            UserSignUpValidation.RuleDescriptors.Add(new PropertyRuleDescriptor()
            {
                PropertyName = "FirstName",
                DisplayName = AppContext.Instance.Labels.FirstName + "*",
                RuleDefinition = new RuleDefinition() { ValidationRules = new RuleCollection { new RequiredValidationRule() } }
            });

            UserSignUpValidation.RuleDescriptors.Add(new PropertyRuleDescriptor()
            {
                PropertyName = "LastName",
                DisplayName = AppContext.Instance.Labels.LastName + "*",
                RuleDefinition = new RuleDefinition() { ValidationRules = new RuleCollection { new RequiredValidationRule() } }
            });

            // IsDirty is set so consent is checked even if the user never touches the box; with no
            // DisplayName, it carries no starred label like the other fields.
            UserSignUpValidation.RuleDescriptors.Add(new PropertyRuleDescriptor()
            {
                PropertyName = "IsNewsletterChecked",
                IsDirty = true,
                RuleDefinition = new RuleDefinition() { ValidationRules = new RuleCollection { new RequiredValidationRule() } }
            });

            // An empty e-mail fails on Required, and a filled one must also pass the format rule.
            UserSignUpValidation.RuleDescriptors.Add(new PropertyRuleDescriptor()
            {
                PropertyName = "Email",
                DisplayName = AppContext.Instance.Labels.Email + "*",
                RuleDefinition = new RuleDefinition() { ValidationRules = new RuleCollection { new RequiredValidationRule(), new EmailValidationRule() } }
            });

            // The form starts invalid so nothing counts as submitted before the rules have run.
            UserSignUpValidation.IsValid = false;
        }
    }
}
