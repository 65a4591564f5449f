/*
 * Finds FDL files under a chosen folder that fail to read as XML, and deletes the folders that
 * hold them. SearchCorruptedFdlFiles walks the tree and tests each file with IsXmlOk. Its result
 * list is the input DeleteFoldersWithFiles takes, so the search runs before the delete.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AGInterfaces.Models
{
    internal static class JD_Fix_Corrupted_GS3
    {

        internal static List<string> SearchCorruptedFdlFiles(string selectedFolder)
        {
            List<string> LFiles = new List<string>();
            
            // Matches folders named exactly Documentation at any depth. The .fdl files are then
            // taken only from their direct subfolders, not from Documentation itself or from
            // anything deeper.
            string[] documentationFolders = Directory.GetDirectories(selectedFolder, "Documentation", SearchOption.AllDirectories);
            
            foreach (var documentationFolder in documentationFolders)
            {
                foreach (var field in Directory.GetDirectories(documentationFolder))
                {
                    foreach (var fdlFile in Directory.GetFiles(field, "*.fdl"))
                    {
                        if (!IsXmlOk(fdlFile))
                        {
                            LFiles.Add(fdlFile);
                        }
                    }
                }
            }
            return LFiles;
        }
        internal static bool IsXmlOk(string file)
        {
            System.Xml.XmlTextReader textReader = null;
            // Returns true only if the whole file reads to the end. Any exception, whether from
            // parsing or from I/O, gives false, and the finally block closes the reader on every
            // path.
            try
            {
                textReader = new System.Xml.XmlTextReader(file);
                // With no resolver, external DTDs and entities are not fetched while reading.
                textReader.XmlResolver = null;
                // Read through the file
                textReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                while (textReader.Read())
                {
                    if (!textReader.CanResolveEntity) return false;
                }
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (textReader != null) textReader.Close();
            }
            return true;
        }

        internal static void DeleteFoldersWithFiles(List<string> LFiles)
        {
            foreach (var _file in LFiles)
            {
                FileInfo fileInfo = new FileInfo(_file);
                DirectoryInfo fileDirectory = fileInfo.Directory;
                if (fileDirectory.Exists)
                {
                    // Deletes the whole folder holding the file, with all its contents. When two
                    // listed files share a folder, the second finds it gone and is skipped.
                    fileDirectory.Delete(true);
                }
            }
        }
    }
}
