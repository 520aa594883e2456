/*
 * When enabled, watches WMI for USB device arrivals and removals and keeps one FileSystemWatcher
 * per removable drive. An arrival rescans all removable drives, starts watchers for new ones and
 * raises 0x100. A removal drops drives no longer present and raises 0x101. File creates, changes,
 * deletes and renames are forwarded with their change type and full path. Events arrive on WMI and
 * file-watcher threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.IO;

namespace CardLogonClientSerive
{
    delegate void OnFileChange(int mode, string filename);

    class FileMon
    {
        ManagementEventWatcher watcher = null;

        public event OnFileChange FileChange;


        /// <summary>
        /// Root names, such as E:\, of the removable drives being watched, kept in step with the
        /// driveWatchers list.
        /// </summary>
        private List<string> watchedDrives = new List<string>();

        private List<FileSystemWatcher> driveWatchers = new List<FileSystemWatcher>();

        public FileMon(bool Enabled)
        {
            if (!Enabled)
                return;
            // WITHIN 1 makes WMI poll once a second. The query matches creation, deletion and
            // modification events for USB controller devices.
            WqlEventQuery query = new WqlEventQuery("SELECT * FROM __InstanceOperationEvent WITHIN 1 WHERE TargetInstance ISA 'Win32_USBControllerDevice'");
            watcher = new ManagementEventWatcher(query);
            watcher.EventArrived += new EventArrivedEventHandler(watcher_event);
            watcher.Start();
        }

        /// <summary>
        /// 停止监视U盘插拔
        /// </summary>
        public void Stop()
        {
            watcher.Stop();
        }

        private void UDiskOn(string drv)
        {
            FileSystemWatcher f = new FileSystemWatcher();
            f.Path = drv;
            f.IncludeSubdirectories = true;
            f.Created += new FileSystemEventHandler(filemon_event);
            f.Changed += new FileSystemEventHandler(filemon_event);
            f.Deleted += new FileSystemEventHandler(filemon_event);
            f.Renamed += new RenamedEventHandler(filemon_event);
            f.EnableRaisingEvents = true;
            driveWatchers.Add(f);
            //记录U盘插入
            if (FileChange != null)
            {
                // 0x100 is 256 and 0x101 is 257, the codes AddFileMon maps to drive inserted and
                // drive removed.
                FileChange.Invoke(0x100, drv);
            }
        }

        private void UDiskRemove(string drv)
        {
            // Watchers are found by Path, which holds the same drive name that was passed to
            // UDiskOn.
            int i = driveWatchers.FindIndex(u => u.Path.Equals(drv));

            if (i >= 0)
            {
                driveWatchers[i].EnableRaisingEvents = false;
                driveWatchers[i].Dispose();
                driveWatchers.RemoveAt(i);
                //记录U盘拔出
                if (FileChange != null)
                {
                    FileChange.Invoke(0x101, drv);
                }
            }            
        }

        /// <summary>
        /// 添加一个盘符记录
        /// </summary>
        /// <param name="drv"></param>
        private  void AddToDrive(string drv)
        {
            int i = watchedDrives.IndexOf(drv);

            // Every USB arrival rescans all removable drives, so a drive already tracked is
            // skipped here and never gets a second watcher. A drive without media cannot be
            // watched; it is left untracked until a later arrival finds its media.
            if (i < 0 && Directory.Exists(drv))
            {
                watchedDrives.Add(drv);
                UDiskOn(drv);
            }
        }

        /// <summary>
        /// 删除已被拔出的盘符记录
        /// </summary>
        /// <param name="alldrv"></param>
        private void DeleteFromDrive(string[] alldrv)
        {
            string a = "";
            // Walking backwards keeps the indexes valid while entries are removed.
            for (int i = watchedDrives.Count - 1; i >=0; i--)
            {
                a = watchedDrives[i];

                if (!alldrv.Contains(a))
                {
                    watchedDrives.RemoveAt(i);
                    UDiskRemove(a);
                }
            }
        }


        /// <summary>
        /// 监视U盘拔插
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void watcher_event(object sender, EventArrivedEventArgs e)
        {
            string evClassPath = e.NewEvent.ClassPath.ClassName;
            // Modification events also match the query but fall through both branches.
            if (evClassPath.Equals("__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase))
            {
                //记录盘符
                DriveInfo[] Drives = DriveInfo.GetDrives();

                foreach (DriveInfo drv in Drives)
                {
                    // Only drives that report DriveType.Removable are watched.
                    if (drv.DriveType==DriveType.Removable)
                    {
                        AddToDrive(drv.Name);                        
                    }
                }
            }
            else if (evClassPath.Equals("__InstanceDeletionEvent", StringComparison.OrdinalIgnoreCase))
            {
                //设备拔出
                DriveInfo[] Drives = DriveInfo.GetDrives();

                DeleteFromDrive(Drives.Where(u => u.DriveType == DriveType.Removable).Select(u => u.Name).ToArray());
            }
        }

        private void filemon_event(object sender, FileSystemEventArgs e)
        {
            //记录文件变动
            if (FileChange != null)
            {
                // The code is the WatcherChangeTypes value, and for a rename FullPath is the new
                // name.
                FileChange.Invoke((int)e.ChangeType,e.FullPath);
            }
        }
    }
}
