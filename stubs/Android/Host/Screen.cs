// Stand-in for the phone itself: the activity manager, the display and the touch screen. It starts
// the head's MainLauncher activity as Android's launcher does, keeps the visible pages' lifecycle
// (Appearing/Disappearing) as Xamarin.Forms' platform does, shows the visible page as text and
// carries out the commands a person types (tap N, type N text, pick N index, toggle N, back, quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using FormsApplication = Xamarin.Forms.Application;

namespace Android.Host
{
    public sealed class Screen
    {
        private const string Usage = "Commands: tap N, type N text, pick N index, toggle N, back, quit";
        private readonly List<Activity> _activities = new List<Activity>();
        private readonly List<string> _notices = new List<string>();
        private readonly Rectangle _bounds;
        private List<ScreenText.Target> _targets = new List<ScreenText.Target>();
        private List<Page> _shown = new List<Page>();
        private FormsApplication _app;

        private Screen(Util.DisplayMetrics metrics)
        {
            _bounds = new Rectangle(0, 0, metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            Looper = new Looper { AfterWork = SyncPages };
        }

        public static Screen Current { get; private set; }

        /// <summary>Where device-side state is kept: $CYRETO_DATA_DIR, else LocalApplicationData/CyreTo.</summary>
        public static string DataFolder => Environment.GetEnvironmentVariable("CYRETO_DATA_DIR") is string dir && dir != ""
            ? dir
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyreTo");

        /// <summary>How long the UI thread must stay quiet to count as idle.</summary>
        public static TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(200);

        public Looper Looper { get; }

        public bool IsClosed { get; private set; }

        public IReadOnlyList<Exception> Errors => Looper.Errors;

        /// <summary>The page shown (through navigation, tab and modal stacks, the innermost).</summary>
        public Page CurrentPage => OnUiNow(() => VisiblePages().LastOrDefault());

        /// <summary>
        /// Installs the head (the assembly holding the activities and AndroidManifest.xml), starts
        /// its activity marked MainLauncher with the given extras, and returns once the UI is idle.
        /// </summary>
        public static async Task<Screen> Launch(Assembly apk, Bundle extras = null)
        {
            if (Current != null)
            {
                await Current.Close();
            }
            var metrics = new Util.DisplayMetrics { Density = 3, WidthPixels = 1080, HeightPixels = 1920 };
            var screen = Current = new Screen(metrics);
            var application = new Android.App.Application(apk, metrics);
            Android.App.Application.Context = application;
            Type launcher = apk.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(application, launcher);
            if (extras != null)
            {
                intent.PutExtras(extras);
            }
            application.StartActivity(intent);
            await screen.Settle();
            return screen;
        }

        /// <summary>The screen as text; each control that can be used is numbered [N].</summary>
        public string Render() => IsClosed ? RenderNow().Text : OnUiNow(() => RenderNow().Text);

        /// <summary>
        /// Carries out one command on the control numbered in the last screen rendered, and
        /// completes when the UI thread is idle again.
        /// </summary>
        public async Task Run(string command)
        {
            lock (_notices)
            {
                _notices.Clear();
            }
            string[] words = (command ?? "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.FirstOrDefault();
            if (verb == "quit")
            {
                await Close();
                return;
            }
            if (verb == "back")
            {
                await OnUi(Back);
            }
            else if ((verb == "tap" || verb == "toggle") && words.Length == 2
                || (verb == "type" || verb == "pick") && words.Length >= 2)
            {
                string argument = words.Length == 3 ? words[2] : "";
                await OnUi(() =>
                {
                    if (!int.TryParse(words[1], out int number) || number < 1 || number > _targets.Count)
                    {
                        throw new ArgumentException("No control numbered " + words[1]);
                    }
                    ScreenText.Target target = _targets[number - 1];
                    Action action = verb switch
                    {
                        "tap" => target.Tap,
                        "toggle" => target.Toggle,
                        "type" => target.Type == null ? null : () => target.Type(argument),
                        _ => target.Pick == null ? null : () => target.Pick(argument)
                    };
                    (action ?? throw new ArgumentException($"[{number}] cannot be used with {verb}"))();
                });
            }
            else
            {
                throw new ArgumentException(Usage);
            }
            await Settle();
        }

        /// <summary>An event of the device itself (the connection, a push) on the UI thread; completes as a command does.</summary>
        public async Task Run(Action deviceEvent)
        {
            lock (_notices)
            {
                _notices.Clear();
            }
            await OnUi(deviceEvent);
            await Settle();
        }

        /// <summary>Waits until the screen shows <paramref name="text"/>; false after the timeout.</summary>
        public async Task<bool> WaitFor(string text, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (!Render().Contains(text))
            {
                if (DateTime.UtcNow > end || IsClosed)
                {
                    return false;
                }
                await Task.Delay(50);
            }
            return true;
        }

        public Task WaitIdle() => Looper.WaitIdle(Quiet, TimeSpan.FromSeconds(10));

        /// <summary>Idle, and drawing the screen raises nothing more (lists that load as they come on screen).</summary>
        private async Task Settle()
        {
            for (int i = 0; i < 5; i++)
            {
                await WaitIdle();
                if (IsClosed || !await OnUi(() => RenderNow().Raised))
                {
                    return;
                }
            }
        }

        public Task OnUi(Action action) => Looper.Invoke(() => { action(); return 0; });

        public Task OnUi(Func<Task> action) => Looper.Invoke(action).Unwrap();

        public Task<T> OnUi<T>(Func<T> func) => Looper.Invoke(func);

        /// <summary>The app leaves the screen (its activities stop) and the UI thread ends.</summary>
        public async Task Close()
        {
            if (!IsClosed)
            {
                await OnUi(() =>
                {
                    foreach (Activity activity in _activities.AsEnumerable().Reverse().ToList())
                    {
                        activity.Finish();
                    }
                });
            }
            Looper.Quit();
            // The dialogs of an app that has ended go with it.
            foreach (DeviceDialog dialog in UserDialogs.Open)
            {
                dialog.Dismiss();
            }
        }

        internal void Notify(string line)
        {
            lock (_notices)
            {
                _notices.Add(line);
            }
        }

        internal void Quit() => Looper.Post(_ => _activities.LastOrDefault()?.Finish(), null);

        /// <summary>Android starts the new activity once the caller's current work is done.</summary>
        internal void StartActivity(Intent intent) => Looper.Post(_ =>
        {
            Activity previous = _activities.LastOrDefault();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            previous?.Pause();
            _activities.Add(activity);
            activity.Create();
            activity.Start();
            activity.Resume();
            if (previous != null)
            {
                previous.Stop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    _activities.Remove(previous);
                    previous.Destroy();
                }
            }
        }, null);

        internal void FinishActivity(Activity activity)
        {
            if (!_activities.Remove(activity))
            {
                return;
            }
            activity.Pause();
            activity.Stop();
            activity.Destroy();
            Activity next = _activities.LastOrDefault();
            next?.Start();
            next?.Resume();
            IsClosed = next == null;
        }

        /// <summary>FormsAppCompatActivity.LoadApplication: the app's pages go on this screen.</summary>
        internal void Host(FormsApplication application)
        {
            _app = application;
        }

        /// <summary>Back key: the modal page, else the main page, may handle it; else the activity finishes.</summary>
        internal bool SendBackButtonPressed()
        {
            Page main = _app?.MainPage;
            if (main == null)
            {
                return false;
            }
            IReadOnlyList<Page> modals = main.Navigation.ModalStack;
            if (modals.Count == 0)
            {
                return main.SendBackButtonPressed();
            }
            if (!modals[modals.Count - 1].SendBackButtonPressed())
            {
                main.Navigation.PopModalAsync();
            }
            return true;
        }

        private void Back()
        {
            DeviceDialog dialog = UserDialogs.Open.LastOrDefault(d => !d.IsToast);
            if (dialog != null)
            {
                dialog.Press(dialog.Buttons.Count - 1);
            }
            else
            {
                _activities.LastOrDefault()?.OnBackPressed();
            }
        }

        private T OnUiNow<T>(Func<T> func) => Looper.IsCurrentThread ? func() : Looper.Invoke(func).GetAwaiter().GetResult();

        private List<Page> VisiblePages()
        {
            var pages = new List<Page>();
            Page page = _app?.MainPage;
            if (page != null && page.Navigation.ModalStack.Count > 0)
            {
                page = page.Navigation.ModalStack.Last();
            }
            for (; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>As Xamarin.Forms' platform does: pages that come on screen appear, those that leave disappear.</summary>
        private void SyncPages()
        {
            if (_app == null || IsClosed)
            {
                return;
            }
            List<Page> pages = VisiblePages();
            foreach (Page gone in _shown.Except(pages).Reverse())
            {
                gone.SendDisappearing();
            }
            _shown = pages;
            foreach (Page page in pages)
            {
                Platform.EnsureRenderer(page, _activities.LastOrDefault());
                page.SendAppearing();
            }
            if (pages.Count > 0 && pages[0].Bounds != _bounds)
            {
                pages[0].Layout(_bounds);
            }
        }

        /// <summary>The screen as text, and whether drawing it raised events (ItemAppearing, RemainingItemsThresholdReached).</summary>
        private (string Text, bool Raised) RenderNow()
        {
            if (IsClosed)
            {
                return ("(the app is closed)", false);
            }
            var text = new ScreenText(_activities.LastOrDefault());
            IReadOnlyList<DeviceDialog> dialogs = UserDialogs.Open;
            var lines = new List<string>();
            List<Page> pages = VisiblePages();
            text.Numbering = !dialogs.Any(d => !d.IsToast);
            if (pages.Count > 0)
            {
                text.Page(pages[pages.Count - 1], lines);
            }
            else
            {
                lines.Add("(starting)");
            }
            text.Numbering = true;
            foreach (DeviceDialog dialog in dialogs)
            {
                if (dialog.IsToast)
                {
                    Notify("Toast: " + (dialog.Title ?? dialog.Message));
                    dialog.Dismiss();
                    continue;
                }
                lines.Add("-- dialog --");
                ScreenText.AddText(lines, dialog.Title);
                ScreenText.AddText(lines, dialog.Message);
                lines.Add(string.Join("  ", dialog.Buttons.Select((button, i) =>
                    text.Number(new ScreenText.Target { Tap = () => dialog.Press(i) }) + "[ " + button + " ]")));
            }
            lock (_notices)
            {
                lines.AddRange(_notices.Select(n => "» " + n));
            }
            _targets = text.Targets;
            bool raised = text.RaiseEvents(Looper);
            return (string.Join(Environment.NewLine, lines), raised);
        }
    }
}
