/*
 * Wraps a single value of any type as event data, fixed at construction and not changeable by
 * subscribers.
 */
using System;
namespace EldeLio.Events
{
    //-----------------------------------------------------------------------------------
    public class GenericEventArgs<T> : EventArgs
    {
        public T EventData { get; private set; }
        
        public GenericEventArgs(T eventData)
        {
            EventData= eventData;
        }
    }
}
