/*
 * Thin subclasses of UnityEvent for one to four typed arguments, adding no members.
 */
using UnityEngine.Events;

public class Event<T> : UnityEvent<T>
{

}

public class Event<T1,T2> : UnityEvent<T1, T2>
{

}

public class Event<T1, T2, T3> : UnityEvent<T1, T2, T3>
{
    
}

public class Event<T1, T2, T3, T4> : UnityEvent<T1, T2, T3, T4>
{
    
}
