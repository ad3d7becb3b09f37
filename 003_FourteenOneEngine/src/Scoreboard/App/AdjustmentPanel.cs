using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Scoreboard.App
{
    public sealed class AdjustmentPanel : UserControl, System.Windows.Markup.IComponentConnector
    {
        public static readonly DependencyProperty ScoreP1Property = DependencyProperty.Register(ResourceStrings.ach(544103845), typeof(int), typeof(AdjustmentPanel), new PropertyMetadata(AdjustmentPanel.OnScoreP1Changed));

        public static readonly DependencyProperty ScoreP2Property = DependencyProperty.Register(ResourceStrings.ach(544103899), typeof(int), typeof(AdjustmentPanel), new PropertyMetadata(AdjustmentPanel.OnScoreP2Changed));

        public static readonly DependencyProperty AdjustmentP1Property = DependencyProperty.Register(ResourceStrings.ach(544103881), typeof(long), typeof(AdjustmentPanel), new PropertyMetadata(AdjustmentPanel.OnAdjustmentP1Changed));

        public static readonly DependencyProperty AdjustmentP2Property = DependencyProperty.Register(ResourceStrings.ach(544103930), typeof(long), typeof(AdjustmentPanel), new PropertyMetadata(AdjustmentPanel.OnAdjustmentP2Changed));

        public static readonly DependencyProperty ExplanationProperty = DependencyProperty.Register(ResourceStrings.ach(544097930), typeof(string), typeof(AdjustmentPanel));

        public static readonly DependencyProperty NewScoreP1Property = DependencyProperty.Register(ResourceStrings.ach(544103911), typeof(long), typeof(AdjustmentPanel));

        public static readonly DependencyProperty NewScoreP2Property = DependencyProperty.Register(ResourceStrings.ach(544100886), typeof(long), typeof(AdjustmentPanel));

        private Window dialogWindow;

        private int seatP1;

        private int seatP2;

        private Func<int, int, string, bool> validator;

        private Action confirmAction;

        internal TextBlock ValidationMessage;

        private bool contentLoaded;

        public AdjustmentPanel()
        {
            InitializeComponent();
        }

        public Window GetDialogWindow()
        {
            return dialogWindow;
        }

        public void SetDialogWindow(Window window)
        {
            dialogWindow = window;
        }

        public int SeatP1
        {
            get
            {
                return seatP1;
            }
            set
            {
                seatP1 = value;
            }
        }

        public int SeatP2
        {
            get
            {
                return seatP2;
            }
            set
            {
                seatP2 = value;
            }
        }

        public Func<int, int, string, bool> GetValidator()
        {
            return validator;
        }

        public void SetValidator(Func<int, int, string, bool> value)
        {
            validator = value;
        }

        public Action GetConfirmAction()
        {
            return confirmAction;
        }

        public void SetConfirmAction(Action action)
        {
            confirmAction = action;
        }

        public int ScoreP1
        {
            get
            {
                return (int)GetValue(ScoreP1Property);
            }
            set
            {
                SetValue(ScoreP1Property, value);
            }
        }

        public int ScoreP2
        {
            get
            {
                return (int)GetValue(ScoreP2Property);
            }
            set
            {
                SetValue(ScoreP2Property, value);
            }
        }

        public long AdjustmentP1
        {
            get
            {
                return (long)GetValue(AdjustmentP1Property);
            }
            set
            {
                SetValue(AdjustmentP1Property, value);
            }
        }

        public long AdjustmentP2
        {
            get
            {
                return (long)GetValue(AdjustmentP2Property);
            }
            set
            {
                SetValue(AdjustmentP2Property, value);
            }
        }

        public string Explanation
        {
            get
            {
                return (string)GetValue(ExplanationProperty);
            }
            set
            {
                SetValue(ExplanationProperty, value);
            }
        }

        public long NewScoreP1
        {
            get
            {
                return (long)GetValue(NewScoreP1Property);
            }
            set
            {
                SetValue(NewScoreP1Property, value);
            }
        }

        public long NewScoreP2
        {
            get
            {
                return (long)GetValue(NewScoreP2Property);
            }
            set
            {
                SetValue(NewScoreP2Property, value);
            }
        }

        private static void OnScoreP1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdjustmentPanel panel = d as AdjustmentPanel;
            panel.NewScoreP1 = Convert.ToInt64(e.NewValue) + panel.AdjustmentP1;
        }

        private static void OnScoreP2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdjustmentPanel panel = d as AdjustmentPanel;
            panel.NewScoreP2 = Convert.ToInt64(e.NewValue) + panel.AdjustmentP2;
        }

        private static void OnAdjustmentP1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AdjustmentPanel).NewScoreP1 = (d as AdjustmentPanel).ScoreP1 + Convert.ToInt64(e.NewValue);
        }

        private static void OnAdjustmentP2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AdjustmentPanel).NewScoreP2 = (d as AdjustmentPanel).ScoreP2 + Convert.ToInt64(e.NewValue);
        }

        private void OnApplyClick(object sender, RoutedEventArgs e)
        {
            Func<int, int, string, bool> func = GetValidator();
            if (func((int)AdjustmentP1, (int)AdjustmentP2, Explanation))
            {
                GetDialogWindow().DialogResult = true;
                GetDialogWindow().Close();
            }
            else
            {
                ValidationMessage.Visibility = Visibility.Visible;
                Task.Factory.StartNew(new Action(HideValidationMessageLater));
            }
        }

        private void HideValidationMessageLater()
        {
            Thread.Sleep(2000);
            base.Dispatcher.BeginInvoke((Action)HideValidationMessage);
        }

        private void HideValidationMessage()
        {
            ValidationMessage.Visibility = Visibility.Hidden;
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            Action action = GetConfirmAction();
            action();
            GetDialogWindow().DialogResult = true;
            GetDialogWindow().Close();
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!contentLoaded)
            {
                contentLoaded = true;
                Uri uri = new Uri(ResourceStrings.ach(544100865), UriKind.Relative);
                Application.LoadComponent(this, uri);
            }
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        internal Delegate CreateHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ValidationMessage = (TextBlock)target;
                    break;
                case 2:
                    ((Button)target).Click += OnApplyClick;
                    break;
                case 3:
                    ((Button)target).Click += OnConfirmClick;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }
    }
}
