/*
 * Starts the WPF application. The constructor sets both cultures of the current thread and hooks
 * unhandled exceptions for the whole domain, and startup then runs the Prism MEF bootstrapper.
 * Both exception handlers go through HandleException. It appends a timestamped report, including
 * the whole inner-exception chain, to exception.txt and then shows an error message box.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.MefExtensions;
using System.Collections.Generic;
using System.IO;
using Client.Infrastructure;
using System.Threading;
using System.Globalization;

namespace Client.Shell
{
    public partial class App : Application
    {
        public App()
        {
            // Catches exceptions that reach the top of any thread in the domain, not only the WPF
            // dispatcher thread.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Culture and UI culture use the same culture string, so formatting and resource
            // lookup agree on the startup thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(XmlEncoding.CultureString);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(XmlEncoding.CultureString);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Run builds the MEF container, module catalog and region mappings, then creates and
            // shows the shell window through the bootstrapper's InitializeShell.
            Bootstrapper bootstrapper = new Bootstrapper();
            bootstrapper.Run();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object, so a thrown non-Exception becomes null here and is
            // logged as <null>.
            Exception ex = e.ExceptionObject as Exception;
            HandleException("CurrentDomainUnhandledException", ex);
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            HandleException("DispatcherUnhandledException", e.Exception);
            // Marking the exception handled keeps the dispatcher from ending the application once
            // the message box is dismissed.
            e.Handled = true;
        }

        private static void HandleException(string type, Exception ex)
        {
            LogException(type, ex);
            MessageBox.Show("We are sorry. An unhandled exception occured in the client.\r\nDetailed information is written to exception.txt log-file.", "Unhandled Exception", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private static void LogException(string type, Exception ex)
        {
            List<string> contents = new List<string>();
            contents.Add("*****");
            contents.Add(DateTime.Now.ToString());
            // ex.ToString() already contains the message and stack trace; the lines below repeat
            // them as separately labelled fields.
            contents.Add(String.Format("{0}: {1}", type, (ex != null ? ex.ToString() : "<null>")));
            if (ex != null)
            {
                contents.Add(String.Format("Source: {0}", ex.Source));
                contents.Add(String.Format("Message: {0}", ex.Message));
                contents.Add(String.Format("StackTrace: {0}", ex.StackTrace));
                AddInnerExceptionIfExists(ex.InnerException, contents);
            }
            // The relative path resolves against the current working directory; AppendAllLines
            // creates the file if it is missing and otherwise appends, so reports accumulate
            // across runs.
            File.AppendAllLines("exception.txt", contents);
        }

        /// <summary>
        /// Recurses down InnerException until it reaches null, adding four lines per level; e.g. A
        /// wrapping B wrapping C adds a block for B, then one for C.
        /// </summary>
        private static void AddInnerExceptionIfExists(Exception ex, List<string> contents)
        {
            if (ex != null)
            {
                contents.Add(String.Format("InnerExcpetion: {0}", ex.ToString()));
                contents.Add(String.Format("Source: {0}", ex.Source));
                contents.Add(String.Format("Message: {0}", ex.Message));
                contents.Add(String.Format("StackTrace: {0}", ex.StackTrace));
                AddInnerExceptionIfExists(ex.InnerException, contents);
            }
        }
    }
}
