/*
 * Adapts a SimpleIoc container to the CommonServiceLocator base class, whose public lookups reach
 * the container through the two overrides below.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace InventoryPlus.ViewModel
{
    /// <summary>
    /// Serves ServiceLocator.Current from SimpleIoc, whose .NET Standard build does not implement
    /// IServiceLocator itself.
    /// </summary>
    public class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        private readonly SimpleIoc _container;

        public SimpleIocServiceLocator(SimpleIoc container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // A null key picks the default registration; any other key selects the instance
            // registered under that name in the container.
            return key == null ? _container.GetInstance(serviceType) : _container.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.GetAllInstances(serviceType);
        }
    }
}
