// Stands in for the Android platform of Xamarin.Forms behind the activity (the window showing an
// Application): it marks every element attached to the app as platform-enabled, makes a renderer
// (registered with ExportRenderer) for each and calls SetElement, disposes it when the element
// leaves; it follows what is shown (MainPage, modal pages, navigation and tab pages) and sends
// Appearing / Disappearing; it keeps alerts and action sheets waiting for the user's answer;
// it hands the back button to the pages.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    public sealed class HeadlessPlatform
    {
        readonly Dictionary<Element, IVisualElementRenderer> renderers = new Dictionary<Element, IVisualElementRenderer>();
        readonly HashSet<Page> watched = new HashSet<Page>();
        readonly List<PendingAlert> alerts = new List<PendingAlert>();
        List<Page> shown = new List<Page>();
        Page mainPage;
        bool windowShown;
        bool syncing;
        bool again;

        HeadlessPlatform(Application application)
        {
            Application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Add(new PendingAlert(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Add(new PendingAlert(args)));
            application.DescendantAdded += OnDescendantAdded;
            application.DescendantRemoved += OnDescendantRemoved;
            // Modal pages are not among the application's children: they are followed on their own.
            application.ModalPushed += (sender, e) =>
            {
                e.Modal.DescendantAdded += OnDescendantAdded;
                e.Modal.DescendantRemoved += OnDescendantRemoved;
                Attach(e.Modal);
                Sync();
            };
            application.ModalPopped += (sender, e) =>
            {
                e.Modal.DescendantAdded -= OnDescendantAdded;
                e.Modal.DescendantRemoved -= OnDescendantRemoved;
                Detach(e.Modal);
                Sync();
            };
            application.PropertyChanged += OnPropertyChanged;
            mainPage = application.MainPage;
            foreach (var child in ((IElementController)application).LogicalChildren)
            {
                Attach(child);
            }
        }

        /// <summary>The platform of the running activity.</summary>
        public static HeadlessPlatform Current { get; private set; }

        /// <summary>Where Device.OpenUri hands a URI (the phone sets it).</summary>
        public static Action<Uri> OpenUri { get; set; }

        public Application Application { get; }

        /// <summary>The pages shown, outermost first (modal page or MainPage, then current pages).</summary>
        public IReadOnlyList<Page> ShownPages => MainLoop.Main.Invoke(() => shown.ToList());

        /// <summary>The innermost shown page: what the user sees.</summary>
        public Page TopPage => ShownPages.LastOrDefault();

        /// <summary>Alerts and action sheets waiting for an answer, the newest last (on top).</summary>
        public IReadOnlyList<PendingAlert> Alerts
        {
            get
            {
                lock (alerts)
                {
                    return alerts.ToList();
                }
            }
        }

        public IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return MainLoop.Main.Invoke(() => renderers.TryGetValue(element, out var renderer) ? renderer : null);
        }

        internal static void Show(Application application)
        {
            if (Current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, Page.AlertSignalName);
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Current, Page.ActionSheetSignalName);
            }
            Current = new HeadlessPlatform(application);
        }

        // The activity's window became visible: from now on its pages appear.
        internal void WindowShown()
        {
            windowShown = true;
            Sync();
        }

        // The back button goes to the outermost shown page (Forms pops modal and navigation pages).
        internal bool BackPressed()
        {
            return shown.FirstOrDefault()?.SendBackButtonPressed() ?? false;
        }

        void Add(PendingAlert alert)
        {
            alert.Answered += a =>
            {
                lock (alerts)
                {
                    alerts.Remove(a);
                }
            };
            lock (alerts)
            {
                alerts.Add(alert);
            }
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            Attach(e.Element);
        }

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            Detach(e.Element);
        }

        void Attach(Element element)
        {
            if (!MainLoop.Main.IsLoopThread)
            {
                MainLoop.Main.Post(() => Attach(element));
                return;
            }
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
                if (!renderers.ContainsKey(element) && Registrar.Registered.GetHandlerTypeForObject(element) != null)
                {
                    var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element);
                    renderers[element] = renderer;
                    renderer.SetElement(visual);
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Attach(child);
            }
        }

        void Detach(Element element)
        {
            if (!MainLoop.Main.IsLoopThread)
            {
                MainLoop.Main.Post(() => Detach(element));
                return;
            }
            if (renderers.Remove(element, out var renderer))
            {
                renderer.Dispose();
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Detach(child);
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A new MainPage raises no DescendantAdded: the window takes it over as Android's SetPage does.
            if (sender == Application && e.PropertyName == "MainPage")
            {
                Detach(mainPage);
                Attach(mainPage = Application.MainPage);
            }
            if (e.PropertyName == "MainPage" || e.PropertyName == "CurrentPage" || e.PropertyName == "Detail")
            {
                Sync();
            }
        }

        // Recomputes what is shown; pages that left get Disappearing, pages that came get Appearing.
        void Sync()
        {
            if (!MainLoop.Main.IsLoopThread)
            {
                MainLoop.Main.Post(Sync);
                return;
            }
            if (!windowShown)
            {
                return;
            }
            if (syncing)
            {
                again = true;
                return;
            }
            syncing = true;
            try
            {
                do
                {
                    again = false;
                    var now = Chain();
                    foreach (var page in shown.AsEnumerable().Reverse().Where(p => !now.Contains(p)))
                    {
                        page.SendDisappearing();
                    }
                    shown = now;
                    foreach (var page in now)
                    {
                        if (watched.Add(page))
                        {
                            page.PropertyChanged += OnPropertyChanged;
                        }
                        page.SendAppearing();
                    }
                }
                while (again);
            }
            finally
            {
                syncing = false;
            }
        }

        List<Page> Chain()
        {
            var chain = new List<Page>();
            var page = Application.MainPage == null ? null : Application.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage;
            while (page != null)
            {
                chain.Add(page);
                page = page is FlyoutPage flyout ? flyout.Detail : (page as IPageContainer<Page>)?.CurrentPage;
            }
            return chain;
        }
    }
}
