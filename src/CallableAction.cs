using System;

/// <summary>
/// Adapts an Action&lt;T&gt; to ICallable. The first argument must be a T.
/// </summary>
public class CallableAction<T> : Boo.Lang.ICallable
{
	private readonly Action<T> handler;

	public CallableAction(Action<T> handler)
	{
		this.handler = handler;
	}

	public object Call(object[] args)
	{
		handler((T)args[0]);
		return null;
	}
}

/// <summary>
/// Adapts an Action&lt;T1, T2&gt; to ICallable. The arguments must be a T1 and a T2.
/// </summary>
public class CallableAction<T1, T2> : Boo.Lang.ICallable
{
	private readonly Action<T1, T2> handler;

	public CallableAction(Action<T1, T2> handler)
	{
		this.handler = handler;
	}

	public object Call(object[] args)
	{
		handler((T1)args[0], (T2)args[1]);
		return null;
	}
}

/// <summary>
/// Adapts an Action&lt;T1, T2, T3&gt; to ICallable. The arguments must be a T1, a T2 and a T3.
/// </summary>
public class CallableAction<T1, T2, T3> : Boo.Lang.ICallable
{
	private readonly Action<T1, T2, T3> handler;

	public CallableAction(Action<T1, T2, T3> handler)
	{
		this.handler = handler;
	}

	public object Call(object[] args)
	{
		handler((T1)args[0], (T2)args[1], (T3)args[2]);
		return null;
	}
}
