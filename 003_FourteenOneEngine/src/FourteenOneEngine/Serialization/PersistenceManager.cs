/*
 * Saves the application state to a fixed file and match states to paths chosen by the caller,
 * using BinaryFormatter. Save methods delete any old file, write a new one and let exceptions
 * reach the caller. Load methods catch failures and report them as a LoadingResult, setting the
 * out state to null in every failure case. GetFilePath builds the application-state path under a
 * "FourteenOneEngine" folder in the user's personal folder and creates that folder if needed. If a
 * write-permission check on the full path fails or throws, it falls back to the bare file name,
 * which resolves against the current directory.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Runtime.Serialization.Formatters.Binary;

namespace FourteenOneEngine.Serialization
{
    public class PersistenceManager
    {
        /// <summary>
        /// GetFilePath combines this name with the extension below to give "AppState.bin".
        /// </summary>
        public const string FILENAME_APPLICATION_STATE = "AppState";
        public const string EXTENSION_APPLICATION_STATE = "bin";
        public const string EXTENSION_SAVED_MATCH_STATE = "dat";

        /// <summary>
        /// The path is built by GetFilePath, so calling this also creates the folder when it is
        /// missing.
        /// </summary>
        public string GetAppStateFilePath()
        {
            return GetFilePath(FILENAME_APPLICATION_STATE, EXTENSION_APPLICATION_STATE);
        }

        /// <summary>
        /// No exception is caught here, so failures to create the folder, delete the old file or
        /// write the new one reach the caller.
        /// </summary>
        public void PersistAppState(AppState state)
        {
            var file = GetFilePath(FILENAME_APPLICATION_STATE, EXTENSION_APPLICATION_STATE);
            if (File.Exists(file))
            {
                File.Delete(file);
            }

            using (Stream stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var fmt = new BinaryFormatter();
                fmt.Serialize(stream, state);
                stream.Close();
            }
        }

        public LoadingResult LoadAppState(out AppState state)
        {
            LoadingResult result;

            try
            {
                // The path is built inside the try, so errors while creating the folder are also
                // mapped to a LoadingResult, for example UnauthorizedAccessException to
                // NoPermission.
                var file = GetFilePath(FILENAME_APPLICATION_STATE, EXTENSION_APPLICATION_STATE);
                if (File.Exists(file))
                {
                    using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var fmt = new BinaryFormatter { Binder = new KnownTypesBinder() };
                        // If the file holds an object that is not an AppState, "as" yields null
                        // while the result is still OK, so callers should check the state as well.
                        state = fmt.Deserialize(stream) as AppState;
                        stream.Close();
                    }
                    result = LoadingResult.OK;
                }
                else
                {
                    state = null;
                    // A missing file is reported as NoHistory rather than as an error.
                    result = LoadingResult.NoHistory;
                }
            }
            catch (DirectoryNotFoundException)
            {
                state = null;
                result = LoadingResult.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException)
            {
                state = null;
                result = LoadingResult.NoPermission;
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                state = null;
                result = LoadingResult.ErrorDeserializing;
            }
            catch (Exception)
            {
                state = null;
                result = LoadingResult.ErrorDeserializing;
            }

            return result;
        }

        /// <summary>
        /// The caller's path is used as given, with no folder creation or permission fallback.
        /// </summary>
        public void PersistMatch(string filePath, MatchState state)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var fmt = new BinaryFormatter();
                fmt.Serialize(stream, state);
                stream.Close();
            }
        }

        /// <summary>
        /// This follows the same pattern as LoadAppState, but on the caller's path: a missing file
        /// gives NoHistory, and failures give null with a mapped result.
        /// </summary>
        public LoadingResult LoadMatch(string filePath, out MatchState state)
        {
            LoadingResult result;

            try
            {
                if (File.Exists(filePath))
                {
                    using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var fmt = new BinaryFormatter { Binder = new KnownTypesBinder() };
                        // A file holding some other type still reports OK, but with a null state.
                        state = fmt.Deserialize(stream) as MatchState;
                        stream.Close();
                    }
                    result = LoadingResult.OK;
                }
                else
                {
                    state = null;
                    result = LoadingResult.NoHistory;
                }
            }
            catch (DirectoryNotFoundException)
            {
                state = null;
                result = LoadingResult.DirectoryNotFound;
            }
            catch (UnauthorizedAccessException)
            {
                state = null;
                result = LoadingResult.NoPermission;
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                state = null;
                result = LoadingResult.ErrorDeserializing;
            }
            catch (Exception)
            {
                state = null;
                result = LoadingResult.ErrorDeserializing;
            }

            return result;
        }

        /// <summary>
        /// Returns the same folder that GetFilePath builds, without creating it.
        /// </summary>
        private string GetDirectoryPath()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return folder + "\\FourteenOneEngine";
        }

        private string GetFilePath(string filename, string extension)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            folder = folder + "\\FourteenOneEngine";
            // The folder is joined with a backslash and the file with a forward slash, giving for
            // example "<Personal>\FourteenOneEngine/AppState.bin". Windows accepts both
            // separators.
            var path = string.Format("{0}/{1}.{2}", folder, filename, extension);

            // The folder is created even if the permission check below later switches to the bare
            // file name.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // A set holding only write access to the full path is checked against the current
            // AppDomain's permission set.
            var set = new PermissionSet(PermissionState.None);
            var write = new FileIOPermission(FileIOPermissionAccess.Write, path);
            set.AddPermission(write);
            try
            {
                if (!set.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet))
                {
                    // The fallback is a bare name such as "AppState.bin", so the file then lands
                    // in the process's current working directory.
                    path = filename + "." + extension;
                }
            }
            catch
            {
                path = filename + "." + extension;
            }

            return path;
        }
    }
}
