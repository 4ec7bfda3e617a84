/*
 * Wraps a PnpObject behind IWindowsPnpObject, reading Id, Properties and Type from the wrapped
 * object on each access without caching.
 */
using System;
using System.Collections.Generic;
using Windows.Devices.Enumeration.Pnp;

namespace BrareVel.UWP
{
    internal class WindowsPnpObjectFacade : IWindowsPnpObject
    {
        private readonly PnpObject _actualPnpObject;

        public WindowsPnpObjectFacade(PnpObject actualPnpObject)
        {
            // Rejecting null here is why the enumeration facade wraps only objects it actually
            // obtained.
            if (actualPnpObject == null)
            {
                throw new ArgumentNullException("actualPnpObject");
            }

            _actualPnpObject = actualPnpObject;
        }

        public string Id
        {
            get { return _actualPnpObject.Id; }
        }

        public IReadOnlyDictionary<string, object> Properties
        {
            get { return _actualPnpObject.Properties; }
        }

        public PnpObjectType Type
        {
            get { return _actualPnpObject.Type; }
        }
    }
}
