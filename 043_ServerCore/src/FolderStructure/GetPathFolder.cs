/*
 * Builds a tree of server folders: one entry for each ready logical drive, expanded only along the
 * requested backslash-separated path. Other folders that have subfolders get a single banned
 * placeholder child. SearchDepthDirectory recurses down the path and filters children through
 * AccessAttributes and AccessDenied. A shared instance is exposed through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Calsavex.NIS.Common;

namespace Server.Core.FolderStructure
{
    internal class GetPathFolder
    {
        private static GetPathFolder instance = new GetPathFolder();
        public static GetPathFolder Instance { get { return instance; } }

        public List<ServerFolder> GetServerDirectories(object sourcePath)
        {
            if (sourcePath != null)
            {
                string[] drives = Environment.GetLogicalDrives();
                List<ServerFolder> serverFolders = new List<ServerFolder>();

                // For C:\Data\Logs the parts are C:, Data and Logs; the first gets its backslash
                // back, becoming C:\, so it equals the Name of a drive root.
                List<string> directoriesFromRequest = sourcePath.ToString().Split('\\').ToList();
                directoriesFromRequest[0] = directoriesFromRequest[0] + "\\";

                foreach (string drive in drives)
                {
                    ServerFolder serverFolder = new ServerFolder();
                    DriveInfo driveInfo = new DriveInfo(drive);
                    // Drives that are not ready get no entry at all.
                    if (driveInfo.IsReady)
                    {
                        DirectoryInfo root = driveInfo.RootDirectory;

                        SearchDepthDirectory(root, serverFolder, directoriesFromRequest);

                        serverFolders.Add(serverFolder);
                    }
                }
                return serverFolders;
            }
            else
            {
                // A null path yields a single banned entry carrying a translated message rather
                // than an empty list.
                return new List<ServerFolder>
                {
                    new ServerFolder()
                    {
                        Name = Translation.dictionary.Instance["Incorrect path"],
                        Banned = true
                    }
                };
            }
        }

        private void SearchDepthDirectory(DirectoryInfo root, ServerFolder serverFolder, List<string> directoriesFromRequest)
        {
            serverFolder.Name = root.Name;
            serverFolder.Path = root.FullName;
            serverFolder.AddFolderName = Translation.dictionary.Instance["NewFolder"];
            // Depth is the count of non-empty segments minus one: C:\ gives 0 and C:\Data gives 1,
            // matching the index of the same folder in directoriesFromRequest.
            List<string> directory = root.FullName.Split('\\').ToList();
            directory.RemoveAll(x => string.IsNullOrEmpty(x));
            int nestingLevel = directory.Count() - 1;
            // Any exception while listing, such as lack of access, is swallowed, and the node
            // keeps the children added so far.
            try
            {
                // A folder is expanded only when its name equals the requested segment at its
                // depth, compared case-sensitively.
                if (nestingLevel < directoriesFromRequest.Count() && directoriesFromRequest[nestingLevel].Equals(root.Name))
                {
                    foreach (DirectoryInfo dirInfo in root.GetDirectories())
                    {
                        // A child is kept only when both checks return true.
                        if (AccessAttributes(dirInfo) && AccessDenied(root, dirInfo))
                        {
                            ServerFolder dirServerFolder = new ServerFolder();
                            serverFolder.MyFolders.Add(dirServerFolder);
                            SearchDepthDirectory(dirInfo, dirServerFolder, directoriesFromRequest);
                        }
                    }
                }
                else if (root.GetDirectories().Count() > 0)
                {
                    // A folder off the path that has subfolders gets one banned PleaseWait child
                    // instead of its real ones; empty folders get none.
                    ServerFolder dirServerFolder = new ServerFolder();
                    dirServerFolder.Name = Translation.dictionary.Instance["PleaseWait"];
                    dirServerFolder.Banned = true;
                    serverFolder.MyFolders.Add(dirServerFolder);
                }
            }
            catch (Exception)
            { }
        }

        private bool AccessDenied(DirectoryInfo root, DirectoryInfo dirInfo)
        {
            // Only directly under a drive root such as C:\, a child whose name contains Windows
            // (case-sensitive) returns false and is left out.
            if (Regex.IsMatch(root.Name, @"^[a-zA-Z]:\\$"))
            {
                if (dirInfo.Name.Contains(Environment.SpecialFolder.Windows.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        private bool AccessAttributes(DirectoryInfo dirInfo)
        {
            // The attributes must match exactly, either Directory or Directory with ReadOnly; any
            // extra flag, such as Hidden or System, rejects the folder.
            if (dirInfo.Attributes == FileAttributes.Directory)
            {
                return true;
            }
            else if (dirInfo.Attributes == (FileAttributes.ReadOnly | FileAttributes.Directory) ||
            dirInfo.Attributes == (FileAttributes.ReadOnly | FileAttributes.Directory))
            {
                return true;
            }
            return false;
        }
    }
}
