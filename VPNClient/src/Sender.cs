/*
 * Queues numbered commands with string parameters, and a background loop hands each one to a
 * Windows service. For each command it first sends a custom service control command, then serves a
 * named pipe for that command, writes the parameters line by line and reads back an integer reply.
 * A task leaves the queue only when the reply is 0; otherwise the same head task is tried again
 * after a 10 ms pause. A queued shutdown command ends the loop and stays in the queue. One static
 * lock guards both the queue and appends to a log file beside the executable, which is rotated by
 * size and keeps five timestamped backups.
 */
using System.IO.Pipes;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;

namespace VPNClient
{
    class Sender
    {
        
        /// <summary>
        /// This lock is shared by every instance and only its write side is used, so it acts as a
        /// plain mutex. It is not recursive by default, so WriteEventLogs must never be called
        /// while it is held.
        /// </summary>
        private static ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim();

        /// <summary>
        /// Each entry is a command number and its parameters, kept in first-in, first-out order.
        /// </summary>
        private Queue<Tuple<int, string[]>> taskMgmt = new Queue<Tuple<int, string[]>>();

       
        private static string logPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Logs";
        private static string bgsrv_logFile = logPath + "\\bgsrv_logs.txt";
       

        private readonly long MaxLogFileSize = 5 * 1024 * 1024; // 5MB
        private readonly int MaxBackupFiles = 5; // up to 5 logs

        // Worker
        private Task worker;

        private VPNCloudService service;

        // Constructor, create a worker running in the background to handle task
        public Sender(VPNCloudService service)
        {
            this.service = service;
            // The loop starts on the thread pool as soon as the object exists, so tasks can be
            // queued right away.
            worker = Task.Run(() => WorkerTask());
        }

        #region Logging

        // Write a message to log file
        public void WriteEventLogs(string message)
        {
            bool folderExists = SetupEventLogsDir();
            if (folderExists)
            {
                lock_.EnterWriteLock();
                try
                {
                    // Rotation runs inside the same lock as the append, so no other writer can
                    // append to a file while it is being moved.
                    RotateLogIfNeeded(bgsrv_logFile);
                    // Each entry is one line such as "[yyyy-MM-dd HH:mm:ss] Message: text".
                    string formattedMessage = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] Message: {message}{Environment.NewLine}";
                    File.AppendAllText(bgsrv_logFile, formattedMessage);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Log error: " + ex.Message);
                }
                finally
                {
                    lock_.ExitWriteLock();
                }
            }
        }

        // Setup the log directory
        public bool SetupEventLogsDir()
        {
            if (!Directory.Exists(logPath))
            {
                try
                {
                    Directory.CreateDirectory(logPath);
                }
                catch (Exception ex)
                {
                    // This fallback path is relative, so it resolves against the process's current
                    // directory.
                    File.AppendAllText("Error.txt", $"Set-up dir failed. Error message: {ex.Message}\n");
                    return false;
                }
            }
            return true;
        }

        private void RotateLogIfNeeded(string logFile)
        {
            if (!File.Exists(logFile)) return;

            FileInfo fileInfo = new FileInfo(logFile);
            // Rotation starts only when the file is strictly above 5,242,880 bytes. The check runs
            // before the append, so the file can grow slightly past the limit.
            if (fileInfo.Length > MaxLogFileSize)
            {
                string directory = Path.GetDirectoryName(logFile);
                string baseFileName = Path.GetFileNameWithoutExtension(logFile);
                string extension = Path.GetExtension(logFile);

                // The backup name keeps the base name and extension and adds a second-resolution
                // timestamp, for example "bgsrv_logs_" plus the yyyyMMddHHmmss digits plus ".txt".
                string backupFileName = $"{baseFileName}_{DateTime.Now:yyyyMMddHHmmss}{extension}";
                string backupFilePath = Path.Combine(directory, backupFileName);

                File.Move(logFile, backupFilePath);
                CleanupOldLogFiles(directory, baseFileName, extension);
            }
        }

        private void CleanupOldLogFiles(string directory, string baseFileName, string extension)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(directory);
                // The timestamps have a fixed width, so sorting the names in descending order puts
                // the newest backup first.
                var logFiles = dirInfo.GetFiles(baseFileName + "_*" + extension)
                                      .OrderByDescending(f => f.Name)
                                      .ToList();

                var filesToKeep = logFiles.Take(MaxBackupFiles);
                foreach (var keptFile in filesToKeep)
                    Console.WriteLine("Keep File: " + keptFile.Name);

                // With seven backups, the five newest are kept and the two oldest are deleted.
                if (logFiles.Count > MaxBackupFiles)
                {
                    var filesToDelete = logFiles.Skip(MaxBackupFiles);

                    foreach (var file in filesToDelete)
                    {
                        Console.WriteLine("Delete Old File: " + file.Name);
                        file.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Delete old log error: " + ex.Message);
            }
        }

        #endregion Logging

        #region Sender tasks and setter

        // The worker of Sender, which is running in current thread (background).
        // It will take tasks from the task queue and send them to the service.
        private void WorkerTask()
        {
            // Keep running
            while (true)
            {
                if (taskMgmt.Count != 0)
                {
                    Tuple<int, string[]> currentTask = null;
                    try
                    {
                        WriteEventLogs("Task queue gets task event");
                        // Peek a task from queue
                        lock_.EnterWriteLock();
                        try
                        {
                            // Peek rather than Dequeue leaves the task at the head, so a failed
                            // send retries the same task.
                            currentTask = taskMgmt.Peek();
                            // The lock is released before any logging or service call, because
                            // WriteEventLogs takes the same non-recursive lock and SendParam can
                            // wait up to 10 seconds.
                            lock_.ExitWriteLock();
                        }
                        catch
                        {
                            lock_.ExitWriteLock();
                            continue;
                        }

                        int cmd = currentTask.Item1;
                        string[] param = currentTask.Item2;

                        // Disconnect request, then break out of loop, and then exit the thread.
                        if (cmd == (int)CmdList.cmds.shutDown)
                        {
                            // Returning completes the worker task, which is what lets waitWorker
                            // return.
                            return; // Ends the task with a disconnect command
                        }
                        // Prepare server
                        SendCmd(cmd);

                        // Send task
                        WriteEventLogs($"cmd: {cmd}, param: {param[0]} {param[1]} {param[2]}");
                        int serviceResponse = SendParam(cmd, param);
                        // A nonzero reply leaves the task at the head, so it is sent again on the
                        // next pass.
                        if (serviceResponse == 0)
                        {
                            WriteEventLogs("Task event SendParam done.");
                            lock_.EnterWriteLock();
                            try
                            {
                                taskMgmt.Dequeue();
                                lock_.ExitWriteLock();
                            }
                            catch
                            {
                                lock_.ExitWriteLock();
                                continue;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any failure, including a pipe timeout, retries the same task with no
                        // limit, after the poll interval below.
                    }
                }
                Thread.Sleep(10);
            }
        }

        // An external method to wait workerTask to end
        public void waitWorker()
        {
            // Blocks until the loop returns, which happens only after a shutdown command reaches
            // the head of the queue.
            worker.Wait();
        }

        // Add a task to the task queue
        public bool SetTask(int cmd, string[] param)
        {
            try
            {
                Tuple<int, string[]> job = new Tuple<int, string[]>(cmd, param);
                if (job != null)
                {
                    lock_.EnterWriteLock();
                    try
                    {
                        // Tasks queued after a shutdown command are never processed, because the
                        // loop stops at the shutdown.
                        taskMgmt.Enqueue(job);
                    }
                    catch (Exception ex)
                    {
                        service.ShowMessage("Exception occurred in setTask:" + ex.Message, "Set task");
                    }
                    finally
                    {
                        lock_.ExitWriteLock();
                    }

                    return true;
                }
                else
                {
                    service.ShowMessage("job is null:" + param?.ToString(), "Set task");
                    return false;
                }
            }
            catch (Exception ex)
            {
                service.ShowMessage("Exception occurred in setTask:" + ex.Message, "Set task");
                return false;
            }
        }

        #endregion

        #region Send tasks
        /// <summary>
        /// Send commands to MELRAVEXService
        /// </summary>
        /// <param name="cmd">Send command</param>
        private void SendCmd(int cmd)
        {
                WriteEventLogs(string.Format("Send command \"{0}\" to MELRAVEXService", cmd));
                using (ServiceController sc = new ServiceController("MELRAVEXService"))
                {
                    // Windows accepts only custom control codes from 128 to 255, so command
                    // numbers must fall in that range.
                    sc.ExecuteCommand(cmd);
                }
        }

        #region Send parameters to pipe
        /// <summary>
        /// Send parameters to pipe
        /// </summary>

        // Open pipe named MELRAVEXPipe_{cmd}, send a string[] param and receive response int.
        public int SendParam(int cmd, string[] param)
        {
            try
            {
                // Prepare the pipe to send the task
                NamedPipeServerStream pipeCMD = new NamedPipeServerStream($"MELRAVEXPipe_{cmd}", PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
                // Pipe connection waiting in 10 seconds
                var result = pipeCMD.BeginWaitForConnection(null, null);
                // The wait lasts 10,000 ms; if no client connects in that time, the pipe is closed
                // and an exception is thrown.
                if (result.AsyncWaitHandle.WaitOne(10 * 1000))
                {
                    int response = 0;
                    pipeCMD.EndWaitForConnection(result);
                    // Set streams to send parameters
                    using (StreamReader sr = new StreamReader(pipeCMD))
                    using (StreamWriter sw = new StreamWriter(pipeCMD))
                    {
                        for (int i = 0; i < param.Length; i++)
                        {
                            // Each parameter is sent as one line, so a parameter that itself
                            // contains a line break arrives as several lines.
                            sw.WriteLine(param[i]);
                            sw.Flush();
                        }
                        // Get response value; a pipe closed with no line throws, so the task
                        // is sent again.
                        response = int.Parse(sr.ReadLine());
                        WriteEventLogs($"SendParam response code: {response}");
                    }

                    pipeCMD.Close();
                    pipeCMD.Dispose();

                    return response;
                }
                else
                {
                    //SendParam Pipe connection timeout
                    pipeCMD.Close();
                    pipeCMD.Dispose();
                    WriteEventLogs("SendParam Pipe connection timeout");
                    throw new Exception("Pipe connection timeout");
                }
            }
            catch (Exception e)
            {
                // Every failure, including the timeout above, is rethrown as a plain Exception
                // that carries only the inner message. The worker's catch absorbs it and retries
                // the task.
                throw new Exception("Exception occurred when sending task to service. \nInner exception: " + e.Message);
            }
        }
        #endregion Send parameters to pipe
        #endregion Send tasks
    }
}
