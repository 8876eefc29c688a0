/*
 * Reads seven comma-separated export files from one folder and merges them into the shared list of
 * application objects under a selected Galaxy panel. It renames existing groups and creates or
 * renames detectors, outputs, keypads, DCM modules and DCM readers. updateConfiguration reads the
 * files in a fixed order. The pass over V6_RIO.txt fills zonesInAGroup, which later filters the
 * V6_Zone.txt and V6_RIOOutput.txt passes, so it must run before them. Each element matched or
 * created is recorded in tempelems; at the end, every other SystemElem of that panel except groups
 * is removed. The static helpers build the default groups and their letter-digit labels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calsavex.NIS.Common
{
    public class GalaxyConfiguration
    {

        /// <summary>
        /// Holds the ToString text of the exception that last made updateConfiguration return
        /// false.
        /// </summary>
        string _error = "";

        /// <summary>
        /// Set to the caller's list on each updateConfiguration call, so every addition and removal
        /// below changes that same list object.
        /// </summary>
        public List<AppObject> appObjects;

        /// <summary>
        /// Returns true after a full import, and also when path is not an existing directory.
        /// Returns false when any of the seven files is missing or any pass throws.
        /// progressReporter gets a status text and a percentage, or the exception text with 0 on
        /// failure. Every lookup is limited to elements whose ParentId equals selectedObject.Id.
        /// </summary>
        public bool updateConfiguration(List<AppObject> appObjectsList, AppObject selectedObject, string path, progressTextPercentReportDel progressReporter)
        {
            // newGalaxy drives zone validation, the zone-slot search and the keypad and module
            // availability checks; the as-cast gives null when selectedObject is not a Galaxy.
            Galaxy newGalaxy = selectedObject as Galaxy;
           

            appObjects = appObjectsList;
            // Collects each element matched or created in this run; the final sweep keeps only
            // these, plus groups.
            List<AppObject> tempelems = new List<AppObject>();

            // A missing folder counts as nothing to import: the method returns true and changes no
            // element.
            if (Directory.Exists(path))
            {
                string fileZone = path + "\\V6_RIO.txt";
                string fileDetectors = path + "\\V6_RIOOutput.txt";
                string fileGroups = path + "\\V6_Zone.txt";
                string fileAreas = path + "\\V6_Group.txt";
                string fileDcm = path + "\\V6_DCM.txt";
                string fileDcmReader = path + "\\V6_DCMReader.txt";
                string fileKeypads = path + "\\V6_Keypad.txt";


                // All seven files must exist before any parsing starts; otherwise the not-found
                // message is reported with 0 and false is returned.
                if (File.Exists(fileZone) && File.Exists(fileDetectors) && File.Exists(fileGroups) && File.Exists(fileAreas) && File.Exists(fileDcm) && File.Exists(fileDcmReader) && File.Exists(fileKeypads))
                {

                    try
                    {
                        // First pass, over V6_Group.txt. Column 1 is matched against PartitionNb
                        // of an existing GalaxyGroup of this panel, and column 2 becomes its name.
                        // Groups are only renamed here, never created, and the literal "NULL"
                        // keeps the current name.
                        using (StreamReader reader = new StreamReader(fileAreas))
                        {
                            // The first line is consumed as a header so that the loop below starts
                            // on data rows.
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string temp = reader.ReadLine();
                                string[] line = temp.Split(',');

                                // A non-numeric cell or a short row throws, which lands in the
                                // catch and aborts the whole update.
                                int address = Convert.ToInt32(line[1]);
                                string name = line[2];

                                // FirstOrDefault gives null when no group of this panel has that
                                // number, and the row is then skipped.
                                GalaxyGroup gArea = appObjects.Where(xx => xx is GalaxyGroup && (xx as GalaxyGroup).ParentId == selectedObject.Id && (xx as GalaxyGroup).PartitionNb == (address)).Select(xx => xx as GalaxyGroup).FirstOrDefault();

                                if (gArea != null && name != "NULL")
                                {
                                    gArea.Name = name;
                                }



                            }

                        }
                    }
                    catch (Exception ee)
                    {
                        // Changes made by earlier passes stay in place after a failure, and the
                        // final sweep does not run.
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }

                    // Collects the column-1 values of V6_RIO.txt rows whose column 3 is "1". Later
                    // passes keep a row only if its id, with the last character dropped, is in
                    // this list.
                    List<string> zonesInAGroup = new List<string>();
                    try
                    {
                        // Second pass, over V6_RIO.txt; it only fills zonesInAGroup and changes no
                        // element.
                        using (StreamReader reader = new StreamReader(fileZone))
                        {
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string[] rowData;
                                string temp = reader.ReadLine();
                                rowData = temp.Split(',');

                                if (rowData[3] == "1")
                                {
                                    zonesInAGroup.Add(rowData[1]);
                                }
                            }
                            // Progress is reported once after the whole file, not per row.
                            progressReporter(Translation.dictionary.Instance["Working"], 100);

                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }

                    try
                    {
                        // Third pass, over V6_Zone.txt; it creates or updates GalaxyDetector
                        // entries.
                        using (StreamReader reader = new StreamReader(fileGroups))
                        {
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {

                                string[] line = reader.ReadLine().Split(',');
                                // Rows whose column 4 is 44, 45, 46 or 18 are skipped completely,
                                // including the progress report.
                                if (line[4] != "44" && line[4] != "45" && line[4] != "46" && line[4] != "18")
                                {
                                    // Example: row id "1011" is kept when "101" was collected from
                                    // V6_RIO.txt. An empty column 1 makes Substring throw, which
                                    // aborts the update.
                                    if (zonesInAGroup.Any(x => x == line[1].Substring(0, line[1].Length - 1)))
                                    {
                                        int number = Convert.ToInt32(line[1]);

                                        // Maps the raw id to a 1-based detector slot; -1, meaning
                                        // no slot matched, skips the row.
                                        int zoneNumber = findNumberForZone(newGalaxy, number);


                                        if (zoneNumber > 0)
                                        {
                                            // Column 10 is the group number, stored as
                                            // PartitionNb.
                                            int groupNumber = Convert.ToInt32(line[10]);
                                            GalaxyDetector zone = appObjects.Where(xxx => xxx is GalaxyDetector && (xxx as GalaxyDetector).ParentId == selectedObject.Id && (xxx as GalaxyDetector).DetectorNb == (zoneNumber)).Select(xxx => xxx as GalaxyDetector).FirstOrDefault();

                                            if (zone == null)
                                            {
                                                // A new detector is created only when the model's
                                                // InputValidation delegate accepts the slot. Its
                                                // default name is the translated "Detector" plus the
                                                // raw id, replaced by column 5 unless that is
                                                // "NULL".
                                                if (newGalaxy.GalaxyInfoSystem.InputValidation(zoneNumber, newGalaxy))
                                                {
                                                    GalaxyDetector newZone = new GalaxyDetector(Translation.dictionary.Instance["Detector"] + " " + line[1], selectedObject.Id, zoneNumber, groupNumber);
                                                    tempelems.Add(newZone);
                                                    appObjects.Add(newZone);

                                                    string name = line[5];
                                                    if (name != "NULL")
                                                    {
                                                        newZone.Name = name;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // An existing detector takes its group from column
                                                // 10, so a re-import can move it to another group.
                                                zone.PartitionNb = groupNumber;

                                                tempelems.Add(zone);


                                                string name = line[5];
                                                if (name != "NULL")
                                                {
                                                    zone.Name = name;
                                                }
                                            }
                                        }
                                    }

                                    progressReporter(Translation.dictionary.Instance["Working"], 100);
                                }

                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }

                    try
                    {
                        // Fourth pass, over V6_RIOOutput.txt, with the same zonesInAGroup filter;
                        // outputs are created or renamed from column 2.
                        using (StreamReader reader = new StreamReader(fileDetectors))
                        {



                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string[] line = reader.ReadLine().Split(',');

                                if (zonesInAGroup.Any(x => x == line[1].Substring(0, line[1].Length - 1)))
                                {
                                    // getIndexOfGalaxyOutputAdress gives a 0-based index, while
                                    // outputs are stored and looked up by index + 1.
                                    int number = GalaxyProtocol.getIndexOfGalaxyOutputAdress(Convert.ToInt32(line[1]));
                                    GalaxyOutput output = appObjects.Where(xx => xx is GalaxyOutput && (xx as GalaxyOutput).ParentId == selectedObject.Id && (xx as GalaxyOutput).Nb == (number + 1)).Select(xx => xx as GalaxyOutput).FirstOrDefault();

                                    if (output == null)
                                    {
                                        GalaxyOutput newOutput = new GalaxyOutput(Translation.dictionary.Instance["Output"] + " " + line[1], number + 1, selectedObject.Id);
                                        tempelems.Add(newOutput);
                                        appObjects.Add(newOutput);
                                        string name = line[2];
                                        if (name != "NULL")
                                        {
                                            newOutput.Name = name;
                                        }
                                    }
                                    else
                                    {
                                        tempelems.Add(output);

                                        string name = line[2];
                                        if (name != "NULL")
                                        {
                                            output.Name = name;
                                        }
                                    }
                                }



                                // Progress is reported for each row, whether or not it passed the
                                // filter.
                                progressReporter(Translation.dictionary.Instance["Working"], 100);

                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }

                    try
                    {
                        // Fifth pass, over V6_Keypad.txt. Rows named "NULL" are skipped, so they
                        // neither create a keypad nor record one in tempelems.
                        using (StreamReader reader = new StreamReader(fileKeypads))
                        {
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string[] line = reader.ReadLine().Split(',');
                                string name = line[2];
                                if (name != "NULL")
                                {
                                    int number = Convert.ToInt32(line[1]);
                                    GalaxyKeypad galaxyKeypad = appObjects.Where(xx => xx is GalaxyKeypad && (xx as GalaxyKeypad).ParentId == selectedObject.Id && (xx as GalaxyKeypad).GalaxyKeypadNb == (number)).Select(xx => xx as GalaxyKeypad).FirstOrDefault();
                                    if (galaxyKeypad == null)
                                    {
                                        // Availability is checked on the raw number from column 1,
                                        // while the new keypad receives the value converted by
                                        // ConvertGalaxyNbToKeypadNb.
                                        if (newGalaxy.IsKeypadAvaible(number))
                                        {
                                            GalaxyKeypad newGalaxyKeypad = new GalaxyKeypad(name, selectedObject.Id, GalaxyTool.ConvertGalaxyNbToKeypadNb(number));
                                            tempelems.Add(newGalaxyKeypad);
                                            appObjects.Add(newGalaxyKeypad);
                                        }
                                    }
                                    else
                                    {
                                        tempelems.Add(galaxyKeypad);
                                        galaxyKeypad.Name = name;
                                    }


                                }
                                progressReporter(Translation.dictionary.Instance["Working"], 100);
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }



                    try
                    {
                        // Sixth pass, over V6_DCM.txt. Column 1 is the raw module number, turned
                        // into the stored ModuleNb by getIndexOfgalaxyModule, and column 4 is the
                        // partition.
                        using (StreamReader reader = new StreamReader(fileDcm))
                        {
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string[] line = reader.ReadLine().Split(',');
                                string name = line[2];
                                if (name != "NULL")
                                {
                                    int partition = Convert.ToInt32(line[4]);
                                    int doubleNumber = Convert.ToInt32(line[1]);
                                    int number = GalaxyProtocol.getIndexOfgalaxyModule(doubleNumber);
                                    GalaxyDCMModule galaxyDcmModule = appObjects.Where(xx => xx is GalaxyDCMModule && (xx as GalaxyDCMModule).ParentId == selectedObject.Id && (xx as GalaxyDCMModule).ModuleNb == (number)).Select(xx => xx as GalaxyDCMModule).FirstOrDefault();
                                    if (galaxyDcmModule == null)
                                    {
                                        // The availability check uses the raw number, not the
                                        // converted index.
                                        if (newGalaxy.IsModuleAvaible(doubleNumber))
                                        {
                                            GalaxyDCMModule newGalaxyDcmModule = new GalaxyDCMModule(name, selectedObject.Id, number, partition);
                                            tempelems.Add(newGalaxyDcmModule);
                                            appObjects.Add(newGalaxyDcmModule);
                                        }
                                    }
                                    else
                                    {
                                        tempelems.Add(galaxyDcmModule);
                                        galaxyDcmModule.Name = name;
                                    }


                                }
                                progressReporter(Translation.dictionary.Instance["Working"], 100);
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }
                    try
                    {
                        // Last pass, over V6_DCMReader.txt; readers are created with no
                        // availability check.
                        using (StreamReader reader = new StreamReader(fileDcmReader))
                        {
                            if (reader.Peek() >= 0) //reads header from file
                            {
                                string line = reader.ReadLine();
                                var header_row = line.Split(',');
                            }

                            //parse the rest of the file data
                            while (reader.Peek() >= 0)
                            {
                                string[] line = reader.ReadLine().Split(',');
                                string name = line[2];
                                if (name != "NULL")
                                {
                                    // Column 5 is passed as the constructor's partitionNb
                                    // argument.
                                    int cgtterminal = Convert.ToInt32(line[5]);
                                    
                                    int doubleNumber = Convert.ToInt32(line[1]);
                                    // Column 1 packs module and reader: 123 gives reader 3 on raw
                                    // module 12. The module part is converted with
                                    // getIndexOfgalaxyModule before it is matched against
                                    // DcmModuleNb.
                                    int readerNumber = doubleNumber % 10;
                                    int dcmModuleNumber = doubleNumber / 10;

                                    GalaxyDCMReader galaxyDcmReader = appObjects.Where(xx => xx is GalaxyDCMReader && (xx as GalaxyDCMReader).ParentId == selectedObject.Id && (xx as GalaxyDCMReader).ReaderNb == readerNumber && (xx as GalaxyDCMReader).DcmModuleNb == GalaxyProtocol.getIndexOfgalaxyModule(dcmModuleNumber)).Select(xx => xx as GalaxyDCMReader).FirstOrDefault();

                                    if (galaxyDcmReader == null)
                                    {
                                        GalaxyDCMReader newGalaxyDcmReader = new GalaxyDCMReader(name, selectedObject.Id, readerNumber, GalaxyProtocol.getIndexOfgalaxyModule(dcmModuleNumber), cgtterminal);
                                        tempelems.Add(newGalaxyDcmReader);
                                        appObjects.Add(newGalaxyDcmReader);
                                    }
                                    else
                                    {
                                        tempelems.Add(galaxyDcmReader);
                                        galaxyDcmReader.Name = name;
                                    }
                                }
                                progressReporter(Translation.dictionary.Instance["Working"], 100);
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                        progressReporter(ee.ToString(), 0);
                        _error = ee.ToString();
                        return false;
                    }

                    // ToList takes a snapshot, so RemoveAll can change appObjects during the loop.
                    // Each SystemElem of this panel that this run did not match or create is
                    // removed, except GalaxyGroup entries, which this method only renames.
                    foreach (var galaxyObject in appObjects.Where(xx => xx is SystemElem && (xx as SystemElem).ParentId == selectedObject.Id).ToList())
                    {
                        if (tempelems.Any(x => x.Id == galaxyObject.Id) == false)
                        {
                            if (galaxyObject is GalaxyGroup == false)
                            {
                                // The null check skips null entries that may sit in the list.
                                appObjects.RemoveAll(x => x != null && x.Id == galaxyObject.Id);
                            }
                        }
                    }

                    progressReporter(Translation.dictionary.Instance["Complete"], 100);
                    return true;
                }
                else
                {
                    progressReporter(Translation.dictionary.Instance["Not found required files"], 0);
                }
            }
            else
            {
                // The missing-folder case from above.
                return true;
            }
            // Reached only when at least one required file is missing.
            return false;
        }

        /// <summary>
        /// Linear search over slots 1 to 520 for every model. It returns the first slot whose
        /// 0-based detector number from GetDetectorNumber equals convertNumber, or -1 when none
        /// does.
        /// </summary>
        private int findNumberForZone(Galaxy galaxy, int convertNumber)
        {
            for (int i = 1; i <= 520; i++)
            {
                if (GalaxyProtocol.GetDetectorNumber(i - 1, galaxy) == convertNumber) //-1 as we start to 0
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds one GalaxyGroup for each number from 1 to MaxGroup, named with the translated
        /// "Group" plus the label; MaxGroup 16 gives A1 to A8 and B1 to B8. The list is returned
        /// and is not added to appObjects.
        /// </summary>
        public static List<AppObject> createGroups(Galaxy parent)
        {
            List<AppObject> galaxyGroups = new List<AppObject>();
            string s = "";

            for (int i = 1; i <= parent.GalaxyInfoSystem.MaxGroup; i++)
            {
                s = findGroupName(i); ;
                galaxyGroups.Add(new GalaxyGroup(Translation.dictionary.Instance["Group"] + " " + s, parent.Id, i));
            }

            return galaxyGroups;
        }

        /// <summary>
        /// Maps 1 to 32 onto four letters of eight each: i = 11 gives j = 3, so "B3". Any value
        /// outside 1 to 32 gives an empty string.
        /// </summary>
        private static string findGroupName(int i)
        {
            string s = "";
            int j = 0;

            if (i >= 1 && i <= 8)
            {
                s = "A" + i.ToString();
            }
            if (i > 8 && i <= 16)
            {
                j = i - 8;
                s = "B" + j.ToString();
            }
            if (i > 16 && i <= 24)
            {
                j = i - 16;
                s = "C" + j.ToString();
            }
            if (i > 24 && i <= 32)
            {
                j = i - 24;
                s = "D" + j.ToString();
            }

            return s;
        }

        /// <summary>
        /// Public access to the same label mapping used by createGroups.
        /// </summary>
        public static string getGroupName(int i)
        {
            return findGroupName(i);
        }
    }
}
