// Stand-in for MvvmCross (MvvmCross.Core.ViewModels and converters), which no registry here serves:
// application start, view models, commands and value converters, written from the callers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public interface IMvxViewModel
    {
        void Start();
    }

    /// <summary>
    /// Registered by the host: shows the view of a view model type.
    /// </summary>
    public interface IMvxViewDispatcher
    {
        void ShowViewModel(Type viewModelType);
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected System.Collections.Generic.IEnumerable<Type> CreatableTypes() => CreatableTypes(GetType().Assembly);

        protected System.Collections.Generic.IEnumerable<Type> CreatableTypes(Assembly assembly) => assembly.CreatableTypes();

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }
    }

    public abstract class MvxNavigatingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(typeof(TViewModel));
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// There is no user interface thread here: the action runs at once.
        /// </summary>
        protected void InvokeOnMainThread(Action action)
        {
            action();
        }

        /// <summary>
        /// Ignored here: property changes are raised on the caller's thread, whereas MvvmCross
        /// marshals them to the user interface thread when this is set.
        /// </summary>
        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }
    }

    public interface IMvxCommand : ICommand
    {
        void Execute();
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;

        public MvxCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true, and CanExecuteChanged is never raised, whereas MvvmCross commands can take
        /// a canExecute predicate.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
        public void Execute() => _execute();
    }

    /// <summary>
    /// Execute starts the task and returns; ExecuteAsync lets a caller wait for its end.
    /// </summary>
    public class MvxAsyncCommand<T> : IMvxCommand
    {
        private readonly Func<T, Task> _execute;

        public MvxAsyncCommand(Func<T, Task> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;
        /// <summary>
        /// Always true, even while a run is under way; MvvmCross's async command reports false
        /// during a run unless concurrent executions are allowed.
        /// </summary>
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => ExecuteAsync(parameter);
        public void Execute() => ExecuteAsync(null);
        public Task ExecuteAsync(object parameter) => _execute(parameter == null ? default(T) : (T)parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommand<object>
    {
        public MvxAsyncCommand(Func<Task> execute) : base(_ => execute())
        {
        }
    }
}

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)value, targetType, parameter, culture);
        }
    }
}
