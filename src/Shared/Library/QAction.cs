using System;

namespace Welvalin.Shared.Library
{
    public class QAction
    {
        private Action _action;

        public static QAction operator +(QAction qAction, Action action)
        {
            qAction._action += action;
            return qAction;
        }

        public static QAction operator -(QAction qAction, Action action)
        {
            qAction._action -= action;
            return qAction;
        }

        public void Invoke()
        {
            _action?.Invoke();
        }
    }

    public class QAction<T>
    {
        private Action<T> _action;

        public static QAction<T> operator +(QAction<T> qAction, Action<T> action)
        {
            qAction._action += action;
            return qAction;
        }

        public static QAction<T> operator -(QAction<T> qAction, Action<T> action)
        {
            qAction._action -= action;
            return qAction;
        }

        public void Invoke(T arg)
        {
            _action?.Invoke(arg);
        }
    }

    public class QAction<T1, T2>
    {
        private Action<T1, T2> _action;

        public static QAction<T1, T2> operator +(QAction<T1, T2> qAction, Action<T1, T2> action)
        {
            qAction._action += action;
            return qAction;
        }

        public static QAction<T1, T2> operator -(QAction<T1, T2> qAction, Action<T1, T2> action)
        {
            qAction._action -= action;
            return qAction;
        }

        public void Invoke(T1 arg1, T2 arg2)
        {
            _action?.Invoke(arg1, arg2);
        }
    }

    public class QAction<T1, T2, T3>
    {
        private Action<T1, T2, T3> _action;

        public static QAction<T1, T2, T3> operator +(QAction<T1, T2, T3> qAction, Action<T1, T2, T3> action)
        {
            qAction._action += action;
            return qAction;
        }

        public static QAction<T1, T2, T3> operator -(QAction<T1, T2, T3> qAction, Action<T1, T2, T3> action)
        {
            qAction._action -= action;
            return qAction;
        }

        public void Invoke(T1 arg1, T2 arg2, T3 arg3)
        {
            _action?.Invoke(arg1, arg2, arg3);
        }
    }
}
