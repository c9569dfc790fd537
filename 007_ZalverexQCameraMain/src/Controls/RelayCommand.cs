/*
 * Adapts a typed delegate and an optional predicate to WPF's untyped ICommand by coercing the
 * parameter to T. A parameter that is already a T is passed straight through, null becomes
 * default(T), and anything else goes through Convert.ChangeType. CanExecuteChanged forwards to
 * CommandManager.RequerySuggested, so WPF re-queries on its own input and focus triggers rather
 * than this class raising the event.
 */
using System;
using System.Windows.Input;

namespace Zalverex.QCamera.Main.Controls
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;
        /// <summary>
        /// execute is required. A null canExecute means the command is always enabled.
        /// </summary>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
                return true;

            // 如果 parameter 是 null 并且 T 是非空值类型，直接返回 false
            if (parameter == null)
            {
                // With T = int, a null parameter reports false instead of calling the predicate
                // with 0. Reference types and Nullable types call it with null.
                if (typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) == null)
                    return false;
                return _canExecute(default);
            }

            // 尝试类型转换
            if (parameter is T typedParam)
                return _canExecute(typedParam);

            try
            {
                // With T = int, the string "5" converts to 5. "abc" throws FormatException, which
                // is caught, so the method returns false; non-IConvertible values also fail here.
                var converted = (T)Convert.ChangeType(parameter, typeof(T));
                return _canExecute(converted);
            }
            catch
            {
                // 转换失败时，根据业务逻辑选择合适的默认返回值
                return false;
            }
        }

        /// <summary>
        /// Unlike CanExecute, a null parameter always runs with default(T): both branches below do
        /// the same. A failed conversion also runs with default(T), so T = int and "abc" executes
        /// with 0.
        /// </summary>
        public void Execute(object parameter)
        {
            // 类型安全的参数处理
            if (parameter is T typedParam)
            {
                _execute(typedParam);
            }
            else if (parameter == null)
            {
                // 处理 null 的情况
                if (typeof(T).IsValueType && Nullable.GetUnderlyingType(typeof(T)) == null)
                {
                    // 非空值类型的默认行为
                    _execute(default);
                }
                else
                {
                    // 可空类型的 null 处理
                    _execute(default);
                }
            }
            else
            {
                // 尝试类型转换
                T converted;
                try
                {
                    converted = (T)Convert.ChangeType(parameter, typeof(T));
                }
                catch
                {
                    // 当转换失败时，执行默认操作
                    _execute(default);
                    return;
                }
                _execute(converted);
            }
        }
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
