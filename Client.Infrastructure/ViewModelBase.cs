/*
 * Common base of the view models. It keeps the logger and the event aggregator for derived classes
 * and offers helpers that publish status messages, validation issues and the busy state through
 * the aggregator. It also raises the property change notification that bindings listen to. Each
 * helper fetches its event from the aggregator and publishes a new payload, so every subscriber of
 * that event type receives it.
 */
using System.ComponentModel;
using Client.Infrastructure.DataModel;
using Client.Infrastructure.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

namespace Client.Infrastructure
{
    /// <summary>
    /// Base of the view models: property change notification, and status, validation issues and
    /// the busy state published through the event aggregator.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region Properties

        protected ILoggerFacade Logger { get; private set; }

        protected IEventAggregator EventAggregator { get; private set; }

        #endregion

        #region Ctor

        protected ViewModelBase(ILoggerFacade logger, IEventAggregator eventAggregator)
        {
            Logger = logger;
            EventAggregator = eventAggregator;
        }

        #endregion

        #region Methods

        protected void SendStatus(StatusEventType type, string message)
        {
            EventAggregator.GetEvent<GlobalStatusEvent>().Publish(new StatusEvent { Type = type, Message = message });
        }

        protected void SendValidationIssue(ValidationEventType type, string message, string details)
        {
            EventAggregator.GetEvent<ValidationIssueEvent>().Publish(new ValidationEvent { ValidationIssueType = type, Message = message, Details = details });
        }

        protected void SetApplicationBusyState(bool isBusy)
        {
            EventAggregator.GetEvent<ApplicationBusyEvent>().Publish(isBusy);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived setters call this with the property name. With no subscriber nothing is raised,
        /// and the name must match the bound property for the view to update.
        /// </summary>
        protected void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
