/*
 * Handles the startup licence check and actions requested on the command line. CheckRegistration
 * decides whether the program may start: non-administrators whose registration check fails are
 * sent through an external registration wizard and then checked again, while administrators get a
 * single check. InitActionsFromCommandLine gathers tasks from shared memory, from a recycle bin
 * request and from shredder paths on the command line, then hands them to TasksToExecute. While it
 * runs, engine questions are shown as three-button dialogs. Constants.RegistrationData, set by
 * CheckRegistration, is read later by InitActionsFromCommandLine to refuse some tasks for trial
 * users.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using FunctionCore;
using QUALERIO.Controls;
using QUALERIO.Function;
using QUALERIO.Function.Engine;
using QUALERIO.Function.Task;
using QUALERIO.NavigationAction;
using QUALERIO.Pages;

namespace QUALERIO.Services
{
    /// <summary>
    /// This class should help to split Code out of MainWindow
    /// It contains all methods used to initilyze or shutdown the program.
    /// </summary>
    internal static class ProgramInitAndShutdown
    {
        /// <summary>
        /// Returns true when the program may continue. The result also stays in
        /// Constants.RegistrationData for the checks made later.
        /// </summary>
        public static bool CheckRegistration()
        {
            // The ntdll.dll version is read only to log its major part when the wizard path is
            // taken.
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "ntdll.dll"));
            ServiceInterface.WriteToLog("start CheckRegistration");
            if (!Helper.IsStartedAsAdministrator)
            {
                ServiceInterface.WriteToLog("User is not Administrator");

                // This is the first check for a non-administrator; the second check after the
                // wizard passes true as its second argument.
                Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, false, MainWindow.ProductName);
                //If the registration is okay, but its a trial version, skip regwiz
                ServiceInterface.WriteToLog("pbCanContinue is " + Constants.RegistrationData.pbCanContinue);
                ServiceInterface.WriteToLog("pbIsTrial is " + Constants.RegistrationData.pbIsTrial);
                if (!Constants.RegistrationData.pbCanContinue)
                {
                    try
                    {
                        ServiceInterface.WriteToLog("OS Majorversion ist " + versionInfo.ProductMajorPart);
                        try
                        {
                            // The wizard is started through the shell and WaitForExit blocks
                            // startup until it closes. Exit code 1 counts as aborted, and any
                            // other code leads on to the second check.
                            string regWizPath = Path.Combine(Path.GetDirectoryName((Assembly.GetExecutingAssembly().Location)), Properties.Resources.OOSEAExecutableName);
                            string argString = "/REGWIZ " + MainWindow.ProductName;
                            Process p = new Process
                            {
                                StartInfo =
                                {
                                    FileName = regWizPath,
                                    UseShellExecute = true,
                                    Arguments = argString
                                }
                            };
                            p.Start();
                            p.WaitForExit();
                            if (p.ExitCode == 1)
                            {
                                ServiceInterface.WriteToLog("RegWiz was aborted.");
                                return false;
                            }
                            ServiceInterface.WriteToLog("RegWiz ends successfully.");
                        }
                        catch (Exception ex2)
                        {
                            // A start failure, such as a refused elevation prompt, is only logged.
                            // The method then falls through to the second registration check,
                            // which decides the outcome.
                            ServiceInterface.WriteToLog("User try to start with UAC and no Administration rights.");
                            Helper.LogException(ex2);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other exception in this block ends startup with false.
                        Helper.LogException(ex);
                        return false;
                    }
                    //CheckRegistration again
                    Constants.RegistrationData = ManagedMethods.CheckForRegistration(true, true, MainWindow.ProductName);
                    ServiceInterface.WriteToLog("CheckRigistration second try.");
                    ServiceInterface.WriteToLog("pbCanContinue is " + Constants.RegistrationData.pbCanContinue);
                    ServiceInterface.WriteToLog("pbIsTrial is " + Constants.RegistrationData.pbIsTrial);
                    ServiceInterface.WriteToLog("lbTrialDaysLeft is " + Constants.RegistrationData.lbTrialDaysLeft);
                    // Still blocked after the wizard: the message depends on whether the trial
                    // days are used up (0 or fewer) or not, and startup stops in both cases.
                    if (!Constants.RegistrationData.pbCanContinue)
                    {
                        if (Constants.RegistrationData.lbTrialDaysLeft <= 0)
                        {
                            ErrorForm f = new ErrorForm(Strings.TrailEndProgrammWillBeExited);
                            f.ShowDialog();
                        }
                        else
                        {
                            ErrorForm f = new ErrorForm(Strings.ProgrammWillBeExited);
                            f.ShowDialog();
                        }
                        return false;
                    }
                    // A trial returns true early and skips the success log line; a full
                    // registration falls through to it.
                    if (Constants.RegistrationData.pbIsTrial)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Administrators get one check with no wizard and no dialog; a failure returns
                // false, with only a log line.
                Constants.RegistrationData = ManagedMethods.CheckForRegistration(false, false, MainWindow.ProductName);
                if (!Constants.RegistrationData.pbCanContinue)
                {
                    ServiceInterface.WriteToLog("pbCanContinue is " + Constants.RegistrationData.pbCanContinue);
                    return false;
                }
            }
            ServiceInterface.WriteToLog("CheckRegistration successfully.");
            return true;
        }
        /// <summary>
        /// Executes the actions that are requested via the command line
        /// </summary>
        internal static bool InitActionsFromCommandLine(bool wipeRecycler, bool readCommandFromSharedMemory, string startedFromThisFile, bool fileShredder)
        {
            // The handler is attached while tasks are prepared so that engine questions are
            // answered through a dialog. It is detached before the final return.
            MessageChannel.QuestionEvent += MessageChannel_QuestionEvent;
            List<BaseTask> Lbt = new List<BaseTask>();
            if (!string.IsNullOrEmpty(startedFromThisFile))
            {
                // Has to be called, otherwise the pages will not be initializied and there eror message in the wrong language
                Controller.InitAllTasks();
                ActionSerializable.LoadDeleteListFromFile(startedFromThisFile);
            }
            if (readCommandFromSharedMemory)
            {
                // A task from shared memory passes two gates. Disk erase and free-space wiping are
                // refused for non-administrators and trial registrations, returning false before
                // the recycle bin and shredder requests are looked at. Every task must also pass
                // CanBeSecurelyDeleted; otherwise its message is shown and the task is dropped.
                BaseTask result = SharedMemory.ReadFromSharedMemory();
                if (!Helper.UserIsAdministrator || Constants.RegistrationData.pbIsTrial)
                {
                    ServiceInterface.WriteToLog(
                        "UserIsAdministrator is " + Helper.UserIsAdministrator + " and pbIsTrial is " + Constants.RegistrationData.pbIsTrial);
                    if (result is DiskEraseTask
                        || result is FreeSpaceWipingTask)
                    {
                        ServiceInterface.WriteToLog("permitted functions detected");
                        return false;
                    }
                }
                var canbesodone = result.CanBeSecurelyDeleted;
                if (canbesodone.CheckResult)
                {
                    Lbt.Add(result);
                }
                else
                {
                    ErrorForm errorForm = new ErrorForm(canbesodone.Message);
                    errorForm.ShowDialog();
                }
            }

            if (wipeRecycler)
            {
                // The recycle bin task goes through the same gate; CanBeSecurelyDeleted is read
                // once for the flag and again for the message.
                bool issecurelydeleted = DeleteRecyclerTask.Instance.CanBeSecurelyDeleted.CheckResult;
                if (!issecurelydeleted)
                {
                    var canbesodone = DeleteRecyclerTask.Instance.CanBeSecurelyDeleted;
                    ErrorForm errorForm = new ErrorForm(canbesodone.Message);
                    errorForm.ShowDialog();
                }
                else
                {
                    Lbt.Add(DeleteRecyclerTask.Instance);
                }
            }

            if (fileShredder)
            {
                // Shredder files are queued inside GetShredderFiles itself, not through the Lbt
                // list.
                GetShredderFiles();
            }
            // The return value is the result of TasksToExecute.Add for the collected list, even
            // when that list is empty.
            var retVal = TasksToExecute.Add(Lbt.ToArray());
            MessageChannel.QuestionEvent -= new QuestionEvent(MessageChannel_QuestionEvent);
            return retVal;
        }

        /// <summary>
        /// Reads the last command-line argument as '|'-separated paths. Example: 'a|b|' handles a
        /// and b, then stops at the trailing empty entry. An empty entry in the middle also ends
        /// the loop, so later paths are ignored.
        /// </summary>
        private static void GetShredderFiles()
        {
            string[] args = Environment.GetCommandLineArgs();
            string path = args[args.Length - 1];
            string[] entries = path.Split('|');
            foreach (var p in entries)
            {
                if (p == "")
                {
                    break;
                }
                // A path that is neither an existing file nor an existing directory adds nothing,
                // and a path can match at most one of the two checks.
                FileInfo fi = new FileInfo(p);
                XmlFileSystemObject fso = new XmlFileSystemObject();
                if (System.IO.File.Exists(p))
                {
                    fso.ObjectType = XmlFileSystemObjectType.File;
                    fso.Size = fi.Length;
                    fso.ObjectPath = p;
                    DeleteFilesFolders.Instance.AddUserSelectedFileSystemObject(fso);
                }
                if (System.IO.Directory.Exists(p))
                {
                    fso.Size = Helper.GetDirectorySize(p, false);
                    fso.ObjectType = XmlFileSystemObjectType.Directory;
                    fso.ObjectPath = p;
                    DeleteFilesFolders.Instance.AddUserSelectedFileSystemObject(fso);
                }
                // This runs after each entry, so the engine task may be offered to TasksToExecute
                // several times. When Add returns false, the selection is cleared and the cursor
                // is reset to the arrow.
                if (DeleteFilesFolders.Instance.UserSelectedItemCount > 0)
                {
                    if (!TasksToExecute.Add(DeleteFilesFolders.Instance.EngineTask))
                    {
                        DeleteFilesFolders.Instance.ClearUserSelectedItems();
                        System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                    }
                }
            }
        }

        private static void MessageChannel_QuestionEvent(object sender, MessageChannel.QuestionEventArgs e)
        {
            // The box is shown modally, and the event is raised synchronously, so whoever raised
            // the question waits until the user closes the box.
            ThreeButtonMessageBox qBox = new ThreeButtonMessageBox(e.QuestionParameters);
            qBox.ShowDialog();
        }
    }
}
