/*
 * Global Prism composite commands held in static fields: modules register their own commands with
 * one, and executing it runs each registered command in turn.
 */
using Microsoft.Practices.Prism.Commands;

namespace Client.Infrastructure.Services
{
    /// <summary>Commands the modules register with and execute across the application.</summary>
    public static class ApplicationCommands
    {
        public static CompositeCommand NavigateCommand = new CompositeCommand();
        public static CompositeCommand SwitchContextCommand = new CompositeCommand();
        public static CompositeCommand ExitCommand = new CompositeCommand();
        public static CompositeCommand StartConnectionCommand = new CompositeCommand();
    }
}
