/*
 * Reads and writes an access-control database over OLE DB. It loads controllers, doors, alarm
 * inputs and outputs, and week schedules into in-memory lists. It mirrors employee cards and their
 * photos into the shared Persons store, and it inserts, updates and deletes employee and card rows
 * for the card form and card loader. Each database method first checks that the configured file
 * exists, opens its own connection, logs any exception through LogsTools and reports failure
 * through its return value or ErrorCode. Card numbers are stored as a low 32-bit part and a high
 * part, and are converted here to and from one decimal string. Controller objects registered under
 * this instance's id have their ReadersAllowed flag cleared by SetAllReadersNotAllowed and set by
 * GetReadersAllowedInAccessGroups.
 */
using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using Utilities;
using System.Linq;
using System.Drawing.Imaging;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Each instance is bound to one database file and one parent id. The parameterless constructor
    /// leaves databasePath and connectionString null, so IsDatabaseExists is false and every
    /// database method returns its empty or failure result without touching any file.
    /// </summary>
    public class KaDeDatabase
    {
        #region Members

        /// <summary>
        /// Besides locating the database file, this path is where the photo folder comes from: the
        /// text before the first "Database" in it, followed by Photos or photos.
        /// </summary>
        private string databasePath;
        /// <summary>
        /// Parent id of this database. It is written into ACCard.ACParentId and
        /// CardParameters.DeviceId, used to find the controller AppObjects whose reader flags are
        /// changed, and passed to Persons when stale cards are removed.
        /// </summary>
        private long id;
        private List<DbWeekSchedule> dbWeekSchedules = null;
        private List<DbController> dbControllers = null;

        /// <summary>
        /// The getter never returns null: a missing list is created empty on first read, so a null
        /// assigned through the setter is replaced by an empty list at the next get.
        /// </summary>
        public List<DbWeekSchedule> LDbWeekSchedules
        {
            get
            {
                if (this.dbWeekSchedules == null) {
                    this.dbWeekSchedules = new List<DbWeekSchedule>();
                }
                return this.dbWeekSchedules;
            }
            set
            {
                this.dbWeekSchedules = value;
            }
        }
        /// <summary>
        /// Same lazy rule as LDbWeekSchedules. ReadDevicesFromDatabase clears and refills this
        /// list, and each DbController in it owns its doors, detectors and outputs.
        /// </summary>
        public List<DbController> LDbControllers
        {
            get
            {
                if (this.dbControllers == null){
                    this.dbControllers = new List<DbController>();
                }
                return this.dbControllers;
            }
            set
            {
                this.dbControllers = value;
            }
        }

        #endregion
        #region Constants

        /// <summary>
        /// The connection string is CONNECTSTRINGA, then the file path, then CONNECTSTRINGB. Share
        /// Deny None opens the file without locking out other programs that use the same database.
        /// </summary>
        const string CONNECTSTRINGA = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
        const string CONNECTSTRINGB = @";Mode=Share Deny None; Persist Security Info=False;Jet OLEDB:Database Password=<DATABASE_PASSWORD>";

        /// <summary>
        /// These names serve both as DataSet table names given to Fill and as DataRow column
        /// indexers, so each one must match a column spelled the same way in the SELECT that fills
        /// the row.
        /// </summary>
        const string EMPLOYEES = "Employees";
        const string EMPLOYEESID = "EmployeesID";
        const string EMPLOYEESNAME = "EmployeesName";

        const string EMPLOYEE = "Employee";
        const string EMPLOYEEID = "EmployeeID";
        const string EMPLOYEENAME = "EmployeeName";
        const string DEPARTMENT = "Department";
        const string DEPARTMENTID = "DepartmentID";
        const string DEPARTMENTNAME = "DepartmentName";
        const string CARD = "Card";
        const string CARDHIGH = "CardHigh";
        const string CARDLOW = "CardLow";
        const string CODE = "Code";
        const string GENDER = "Gender";
        const string PASSWORD = "Password";
        const string VALIDDATE = "ValidDate";
        const string FLAG = "Flag";
        const string PHOTO = "Photo";
        
        const string CONTROLLER = "Controller";
        const string CTRLNAME = "CtrlName";
        const string CTRLID = "CtrlID";         
        const string CTRLTYPE = "CtrlType";
        const string DOOR = "Door";
        const string DOORID = "DoorID";         
        const string DOORNUM = "DoorNum";            
        const string DOORNAME = "DoorName";
        const string COMMSTRING = "CommString";
        const string COMMADDRESS = "CommAddress";
        const string COMMMODE = "CommMode";
        const string ORDINAL = "Ordinal";
        /// <summary>
        /// NAMEIN, NAMEOUT, NAMEINEX and NAMEOUTEX are prefixes: ReadDevicesFromDatabase appends a
        /// number from 1 to read columns such as NameIn1 or NameOut5.
        /// </summary>
        const string ALARM = "Alarm";
        const string NAMEIN = "NameIn";
        const string NAMEOUT = "NameOut";
        const string NAMEOUTEX = "NameOutEx";
        const string NAMEINEX = "NameInEx";
        const string BIRTHDAY = "Birthday";

        #endregion
        public KaDeDatabase()
        {
        }
        /// <summary>
        /// The connection string is built once here, so a later change to the path would need a new
        /// instance.
        /// </summary>
        public KaDeDatabase(string databasePath, long id)
        {
            this.id = id;
            this.databasePath = databasePath;
            connectionString = CONNECTSTRINGA + databasePath +CONNECTSTRINGB;
        }

        /// <summary>
        /// Evaluated again at the start of every database method. A file removed after construction
        /// makes those methods return their defaults silently, with nothing logged.
        /// </summary>
        private bool IsDatabaseExists => (!string.IsNullOrWhiteSpace(databasePath)) && (File.Exists(databasePath));

        private readonly string connectionString;

        #region Card
        /// <summary>
        /// Gets the highest EmployeeID so that AddCard can use the next value. On an empty Employee
        /// table Max returns NULL, which arrives as DBNull, so employeeId becomes 0 and the result
        /// is still true. A non-integer column type makes the int cast throw, which is logged and
        /// gives false.
        /// </summary>
        private bool GetMaxEmployeeID(ref int employeeId)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    OleDbCommand comm = new OleDbCommand("SELECT Max(EmployeeID) FROM Employee", connection);
                    try
                    {
                        connection.Open();
                        if (comm.ExecuteScalar() == DBNull.Value)
                        {
                            employeeId = 0;
                        }
                        else
                        {
                            employeeId = (int)comm.ExecuteScalar();
                        }
                        retValue = true; ;
                    }
                    catch (Exception ex)
                    {
                        LogsTools.AddLogToFile("KaDe GetMaxEmployeeID: " + ex.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Looks up the Card row that has these two halves. A row with a non-empty EmployeeID sets
        /// intCardExists to -2 and returns true, meaning the card is already assigned. A row whose
        /// EmployeeID is NULL (ToString gives "") sets -1 and returns false, so AddCard reuses that
        /// row. When no row matches, intCardExists keeps the caller's 0. If several rows match, the
        /// last one decides.
        /// </summary>
        private bool IfCardExists(int intCardLow, int intCardHigh, ref int intCardExists)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                    DataSet objDataSet = new DataSet();
                    OleDbCommand comm = new OleDbCommand("SELECT CardLow, CardHigh, EmployeeID FROM Card WHERE CardLow = @CardLow AND CardHigh = @CardHigh", connection);
                    comm.Parameters.AddWithValue("@CardLow", intCardLow);
                    comm.Parameters.AddWithValue("@CardHigh", intCardHigh);
                    try
                    {
                        connection.Open();
                        objOleDBDataAdapter.SelectCommand = comm;
                        objOleDBDataAdapter.Fill(objDataSet, CARD);
                        DataTable objDataTable = objDataSet.Tables[CARD];
                        if (objDataTable != null){
                            foreach (DataRow dtRow in objDataTable.Rows){
                                intCardExists = dtRow[EMPLOYEEID].ToString() != "" ? -2 : -1;
                                retValue = dtRow[EMPLOYEEID].ToString() != "" ? true : false;
                            }
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("KaDe IfRecordExists: " + ex.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Runs two statements on one connection. query1 writes the Employee row. Then either
        /// query2 (when intCardExists is 0) or, when adding, query3 (when the card row already
        /// exists) writes the Card row. operation 1 is add, with extra columns and an integer
        /// EmployeeID, and operation 2 is modify. The parameters are positional, so the order of
        /// the AddWithValue calls must follow the placeholder order in each query text, whatever
        /// names the placeholders use.
        /// </summary>
        private bool CardOperation(string query1, string query2, string query3, string strExcept, byte operation, CardParameters cardParams, string filePath, int intCardExists)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {
                int intCardLow = 0, intCardHigh = 0;
                // GetDepartmentId opens its own connection and reads every department before this
                // method opens its connection.
                string sDepartmentId = GetDepartmentId(cardParams.Department);
                // Flag bits are 1 for FirstCard, 2 for PermitDismissSecurity and 8 for
                // UsingEndDate equal to "1". For example, a first card that uses an end date gives
                // 1 + 8 = 9. GetCardInfoPicture decodes the same bits.
                byte bFlag = (byte)((cardParams.FirstCard ? 1 : 0) + (cardParams.PermitDismissSecurity ? 2 : 0) + (cardParams.UsingEndDate == "1" ? 8 : 0));                
                

                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    OleDbCommand comm = new OleDbCommand(query1, connection);
                    try
                    {
                        // The order below matches AddCard's INSERT column list: name, code,
                        // department, gender, birthday, photo, password, group, flag, valid date,
                        // then the three add-only values ending with EmployeeID. For modify,
                        // EmployeeID comes last to fill the WHERE clause.
                        if (operation != 0)
                        {
                            comm.Parameters.AddWithValue("@EmployeeName", cardParams.UserName);
                            comm.Parameters.AddWithValue("@Code", cardParams.Code);
                            // An empty department name is stored as NULL. A name not found makes
                            // GetDepartmentId return "", and int.Parse then throws before the
                            // connection opens, so nothing is written and false is returned.
                            if (cardParams.Department == "")
                            {
                                comm.Parameters.AddWithValue("@DepartmentID", DBNull.Value);
                            }
                            else
                            {
                                comm.Parameters.AddWithValue("@DepartmentID", int.Parse(sDepartmentId));
                            }
                        
                            comm.Parameters.AddWithValue("@Gender", cardParams.Gender);
                            comm.Parameters.AddWithValue("@Birthday", cardParams.DateOfBirth);
                            // Only a file name is stored: EmployeeId as eight hex digits plus
                            // .jpg. For example, 26 gives 0000001A.jpg, the same name
                            // GetKadePhotoPath builds for the copied file.
                            if (filePath == "")
                            {
                                comm.Parameters.AddWithValue("@Photo", "");
                            }
                            else
                            {
                                string sPhotoFilename = int.Parse(cardParams.EmployeeId).ToString("X8") + ".jpg";
                                comm.Parameters.AddWithValue("@Photo", sPhotoFilename);
                            }
                            comm.Parameters.AddWithValue("@KeypadCode", cardParams.KeypadCode);
                            comm.Parameters.AddWithValue("@EmployeesID", cardParams.CardAccessGroupId);
                            comm.Parameters.AddWithValue("@Flag", bFlag);
                            comm.Parameters.AddWithValue("@ValidDate", cardParams.EndDate);
                            // Only the add path supplies ValidNum and ModifyFlag, and it passes
                            // EmployeeID as an int. The modify path binds EmployeeID as the raw
                            // string.
                            if (operation == 1)
                            {
                                comm.Parameters.AddWithValue("@ValidNum", (byte)50);
                                comm.Parameters.AddWithValue("@ModifyFlag", (byte)3);
                                comm.Parameters.AddWithValue("@EmployeeID", int.Parse(cardParams.EmployeeId));
                            }
                            else
                            {
                                comm.Parameters.AddWithValue("@EmployeeID", cardParams.EmployeeId);
                            }
                        }
                        // The connection opens only after every parameter has been built, so a
                        // parse failure above leaves the database untouched.
                        connection.Open();
                        comm.ExecuteNonQuery();

                        // 0 means no card row was found before adding. ModifyCard always passes 0,
                        // so for modify this branch always prepares the CardState update.
                        if (intCardExists == 0)
                        {
                            comm = new OleDbCommand(query2, connection);

                           if(operation != 0)
                           {
                              // CardState is 0 when the text is exactly "VALID" and 1 for anything
                              // else.
                              comm.Parameters.AddWithValue("@CardState", (byte)((cardParams.CardState == "VALID") ? 0 : 1));
                              comm.Parameters.AddWithValue("@EmployeeID", int.Parse(cardParams.EmployeeId));

                              if (operation == 1)
                              {
                                   // The card number is split again here, the same way AddCard
                                   // split it for the existence check, so both writes and the
                                   // check use identical halves.
                                   ConvertCardNumberToHighLow(cardParams.CardNumber, ref intCardLow, ref intCardHigh);
                                   comm.Parameters.AddWithValue("@CardLow", intCardLow);
                                   comm.Parameters.AddWithValue("@CardHigh", intCardHigh);
                                   comm.Parameters.AddWithValue("@AddTime", cardParams.StartDate);
                                   comm.Parameters.AddWithValue("@AddNum", 0);
                              }
                           }

                        }
                        else
                        {
                            // An existing unassigned card row is linked to the new employee
                            // instead of a second Card row being inserted. The three values bind
                            // in the order EmployeeID, CardLow, CardHigh.
                            if (operation == 1)
                            {
                                comm = new OleDbCommand(query3, connection);
                                comm.Parameters.AddWithValue("@EmployeeID", int.Parse(cardParams.EmployeeId));
                                ConvertCardNumberToHighLow(cardParams.CardNumber, ref intCardLow, ref intCardHigh);
                                comm.Parameters.AddWithValue("@CardLow", intCardLow);
                                comm.Parameters.AddWithValue("@CardHigh", intCardHigh);
                            }
                        }
                        // The two statements are not in a transaction. If this second statement
                        // throws, the first statement's change stays in the database and the
                        // method returns false.
                        comm.ExecuteNonQuery();
                        retValue = true;

                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile(strExcept + ex.Message);
                    }
                }

            }
            return retValue;
        }

        /// <summary>
        /// Runs each statement in list order on one open connection, binding a single positional
        /// EmployeeID value. Statements execute only when operation is 0, which is the value
        /// DeleteCard passes. The first exception stops the loop, leaves earlier deletions applied,
        /// is logged and gives false.
        /// </summary>
        private bool CardOperation(List<string> cmdStrList, string strExcept, byte operation, string employeeId)
        {
            bool retValue = false;

            if (IsDatabaseExists)
            {
                using (OleDbConnection connection1 = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection1.Open();
                        OleDbCommand comm = null;
                        foreach (string cmdStr in cmdStrList)
                        {
                            comm = new OleDbCommand(cmdStr, connection1);
                            if (operation == 0){
                                comm.Parameters.AddWithValue("@EmployeeID", employeeId);
                                comm.ExecuteNonQuery();
                            }
                        }
                        retValue = true;
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile(strExcept + ex.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Resolves a department name to its id text by exact, case-sensitive comparison, taking
        /// the first match. It returns "" when no department has that name. GetDepartments always
        /// returns a list, possibly empty, so the empty-list case also ends in "".
        /// </summary>
        private string GetDepartmentId(string departmentName)
        {
            List<CardSettings> LCardSettings = GetDepartments();
            if (LCardSettings != null){            
               CardSettings cardSetting = LCardSettings.Where(c => c.Name == departmentName).FirstOrDefault();
               if (cardSetting != null){
                  return cardSetting.sNb;
               }
               else{
                   return "";
               }
            }
            return "";
        }

        /// <summary>
        /// Removes both copies of a person's photo: the one in the database photo folder, only when
        /// IndexPath is above 0, and the one at person.PicturePath. A null person deletes neither,
        /// not even the database-side file.
        /// </summary>
        private void DeletePhotoFile(Person person, string employeeId)
        {
            if(person != null)
            {
                int subPath = this.IndexPath;
                string photos = this.Photos;

                if (subPath > 0)
                {
                    string sFullpath = GetKadePhotoPath(subPath, photos, employeeId);
                    if (File.Exists(sFullpath))
                    {
                        File.Delete(sFullpath);
                    }
                }
                string jpgPath = person.PicturePath;         
                if (File.Exists(jpgPath))
                {
                   File.Delete(jpgPath);
                }
            }
        }

        /// <summary>
        /// Position of the first "Database" in the path, ignoring case, or -1 when the path is null
        /// or lacks it. Callers require a value above 0, so a path that begins with "Database" is
        /// treated as having no photo folder.
        /// </summary>
        private int IndexPath => databasePath?.IndexOf("Database", StringComparison.CurrentCultureIgnoreCase) ?? -1;

        /// <summary>
        /// Unlike IndexPath this test is case-sensitive. For C:\App\Database\x.mdb the folder
        /// becomes C:\App\Photos\, while for C:\App\database\x.mdb IndexPath still finds index 7
        /// but the folder becomes C:\App\photos\.
        /// </summary>
        private string Photos => (databasePath?.Contains("Database") != true) ? "photos\\" : "Photos\\";

        /// <summary>
        /// Builds the photo file path from the folder prefix and the employee id as eight hex
        /// digits. For example, with the path C:\App\Database\x.mdb and id 255 it gives
        /// C:\App\Photos\000000FF.jpg. An id that does not parse is treated as 0, which gives
        /// 00000000.jpg.
        /// </summary>
        private string GetKadePhotoPath(int indexPath, string photos, string employeeId)
        {
            int.TryParse(employeeId, out int employeeIdInt);
            return $"{databasePath.Substring(0, indexPath)}{photos}{employeeIdInt.ToString("X8")}.jpg";
        }


        /// <summary>
        /// Copies the chosen image over the database-side photo, then writes a timestamped JPEG
        /// copy to the person's picture path. On success, that timestamp becomes the card's
        /// UpdateDateTime. On failure, any old picture is deleted so it cannot be shown as current.
        /// Persons is then updated and saved. Nothing happens when IndexPath is not above 0.
        /// Exceptions from File.Copy are not caught here and reach the caller after the database
        /// write has already happened.
        /// </summary>
        private void UpdateFileAndCard(string filePath, Person person, ACCard card, string employeeId)
        {
            DateTime datetime = new DateTime();
            int subPath = this.IndexPath;
            string photos = this.Photos ;
            if (subPath > 0)
            {
                string sFullpath = GetKadePhotoPath(subPath, photos, employeeId); 
                File.Copy(filePath, sFullpath, true);
                if (AddUpdateDateTimeToPhoto(sFullpath, person.PicturePath, ref datetime))
                {
                    card.UpdateDateTime = datetime;
                }
                else if (File.Exists(person.PicturePath))
                {
                    File.Delete(person.PicturePath);
                }
                Persons.Instance.AddOrUpdateCardPerson(card, true);
                Persons.Instance.Save();
            }
        }

        /// <summary>
        /// Finds the person by device id and card number. An empty filePath means the photo was
        /// removed, so both photo files are deleted. Otherwise the new file is copied in. When no
        /// person or no matching card is found, no file is changed.
        /// </summary>
        private void ModifyPhotoFile(CardParameters cardParams, string filePath)
        {
            Person person = Persons.Instance.GetPersonByCard(cardParams.DeviceId, cardParams.CardNumber);
            if (person != null)
            {
                ACCard card = person.Cards.Where(c => c.CardNb == cardParams.CardNumber).FirstOrDefault();
                if (card != null)
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        UpdateFileAndCard(filePath, person, card, cardParams.EmployeeId);
                    }
                    else
                    {
                        DeletePhotoFile(person, cardParams.EmployeeId);
                    }
               }
            }
        }

        /// <summary>
        /// Registers the new card in Persons before any photo work, with UpdateDateTime left at the
        /// default DateTime. If a photo was chosen, the person created by that registration is
        /// fetched back so the file copy and timestamp can be attached. AddCard calls this whether
        /// or not the database write succeeded.
        /// </summary>
        private void AddCardPhotoFile(CardParameters cardParams, string filePath)
        {
            ACCard card = new ACCard();
            card.ACId = long.Parse(cardParams.EmployeeId);
            card.Name = cardParams.UserName;
            card.CardNb = cardParams.CardNumber;
            card.ACParentId = this.id;
            card.UpdateDateTime = new DateTime();
            Persons.Instance.AddOrUpdateCardPerson(card, true);
            Persons.Instance.Save();
            if (!string.IsNullOrEmpty(filePath))
            {
                Person person = Persons.Instance.GetPersonByCard(cardParams.DeviceId, cardParams.CardNumber);
                if (person != null)
                {
                    UpdateFileAndCard(filePath, person, card, cardParams.EmployeeId);
                }
            }
        }

        /// <summary>
        /// Mirrors one database card into Persons. The halves are rebuilt into the decimal card
        /// number and the card is added or updated. When the row names a photo and the person has
        /// no picture, or update is set, the photo file from the database folder is re-saved to the
        /// person's picture path with the current time.
        /// </summary>
        private void CheckAndAddCard(string acID, string name, string cardNbHigh, string cardNbLow, string photo, bool update)
        {
            DateTime datetime = new DateTime();

            ACCard card = new ACCard();
            card.ACId = long.Parse(acID);
            card.Name = name;
            string cardI = "";
            ConvertHighLowToCardNumber(cardNbLow, cardNbHigh, ref cardI);
            card.CardNb = cardI;
            card.ACParentId = id;
            if (update)
            {
                card.UpdateDateTime = new DateTime();
            }

            Persons.Instance.AddOrUpdateCardPerson(card, update);
            Person person = Persons.Instance.GetPersonByCard(card);
            // A photo is refreshed only when the row has a photo name and either the person has no
            // picture yet or the caller asked for an update.
            if (photo != "" && (!person.HasPicture || update))
            {
                int index = this.IndexPath;
                string dir = this.Photos;
                if (index > 0)
                {
                    // The folder is the database path up to "Database" plus the Photos or photos
                    // folder. The stored photo column supplies only the file name.
                    string sFullpath = databasePath.Substring(0, index) + dir;
                    if(File.Exists(sFullpath + photo))
                    {
                        if (AddUpdateDateTimeToPhoto(sFullpath + photo, person.PicturePath, ref datetime))
                        {
                            card.UpdateDateTime = datetime;
                        }
                        else if (File.Exists(person.PicturePath))
                        {
                            File.Delete(person.PicturePath);
                        }
                        // Registered a second time so that the UpdateDateTime set just above, or
                        // left unchanged on failure, reaches the Persons store.
                        Persons.Instance.AddOrUpdateCardPerson(card, update);
                    }                        
                }
            }
        }

        /// <summary>
        /// Records one card seen in the database as [EmployeeID, name, decimal card number].
        /// cardsList must already exist; ReadPersonsFromDatabase creates it before its loop.
        /// </summary>
        private void GetNewKaDeCards(string acID, string name, string cardNbHigh, string cardNbLow)
        {
            string[] card_new = new string[3];
            card_new[0] = acID;
            card_new[1] = name;
            string cardI = "";
            ConvertHighLowToCardNumber(cardNbLow, cardNbHigh, ref cardI);
            card_new[2] = cardI;
            cardsList.Add(card_new);
        }

        /// <summary>
        /// Hands the cards seen in this read to Persons so it can drop cards of this parent that
        /// are no longer in the database. The list is then cleared, so the next read starts empty.
        /// </summary>
        private void CheckAndDeleteCards()
        {
            Persons.Instance.CheckAndDeleteCards(this.id, this.cardsList);
            this.cardsList.Clear();
        }

        /// <summary>
        /// Re-saves an image as JPEG at destFile with its EXIF DateTime tag (306, which is 0x0132)
        /// set to the current time, and returns that same time through date. The source bytes are
        /// read into memory first, so the source file is not held open by the Image. Any exception
        /// is logged and gives false, with date unchanged.
        /// </summary>
        private bool AddUpdateDateTimeToPhoto(string sourceFile, string destFile, ref DateTime date)
        {
            try
            {
                using (var memory = new MemoryStream(File.ReadAllBytes(sourceFile)))
                {
                    using (var img = Image.FromStream(memory))
                    {
                        if (img.PropertyIdList.Contains(306))
                        {
                            var propItem = img.GetPropertyItem(306);

                            // The tag value is ASCII in the form yyyy:MM:dd HH:mm:ss followed by a
                            // NUL terminator, 20 bytes in all. The NUL is cut off again before
                            // parsing, so date keeps whole-second precision.
                            string dateTaken = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + "\0");
                            date = DateTime.ParseExact(dateTaken.Substring(0, dateTaken.Length - 1), "yyyy:MM:dd HH:mm:ss", null);
                            byte[] propValue = Encoding.ASCII.GetBytes(dateTaken);
                            propItem.Value = propValue;
                            img.SetPropertyItem(propItem);

                            img.Save(destFile, ImageFormat.Jpeg);
                        }
                        else
                        {
                            string dateTaken = DateTime.Now.ToString("yyyy:MM:dd HH:mm:ss" + "\0");
                            date = DateTime.ParseExact(dateTaken.Substring(0, dateTaken.Length - 1), "yyyy:MM:dd HH:mm:ss", null);
                            // PropertyItem has no public constructor, so an existing item from the
                            // image is reused and overwritten with the DateTime tag's id, ASCII
                            // type, length and value.
                            PropertyItem propItem = img.PropertyItems.FirstOrDefault();
                            byte[] propValue = Encoding.ASCII.GetBytes(dateTaken);
                            propItem.Type = 0x0002; //ASCII
                            propItem.Id = 0x0132; //PropertyTagDateTime
                            propItem.Len = propValue.Length;
                            propItem.Value = propValue;
                            img.SetPropertyItem(propItem);
                            img.Save(destFile, ImageFormat.Jpeg);

                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("AddUpdateDateTimeToPhoto: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits a decimal card number into the stored halves. The low half is the lower 32 bits
        /// cast to int; the high half is only bits 32 to 39, and higher bits are dropped. For
        /// example, 4294967396 (0x1_00000064) gives low 100 and high 1, and 3000000000 gives low
        /// -1294967296 and high 0. A non-numeric string throws FormatException.
        /// </summary>
        private void ConvertCardNumberToHighLow(string cardNumber, ref int intCardLow, ref int intCardHigh)
        {
            long hexStr = long.Parse(cardNumber);
            intCardLow = (int)hexStr;
            intCardHigh = (byte)(hexStr >> 32);
        }

        /// <summary>
        /// Rebuilds the decimal number from the halves: the high part as at least two hex digits,
        /// followed by the low part as eight hex digits. A negative low value formats as its 32-bit
        /// pattern, so -1294967296 becomes B2D05E00. For example, high 1 and low 100 give
        /// 0100000064 in hex, which is 4294967396, the reverse of ConvertCardNumberToHighLow.
        /// </summary>
        private void ConvertHighLowToCardNumber(string cardLow, string cardHigh, ref string cardNumber)
        {
            int intCardLow = int.Parse(cardLow);
            int intCardHigh = int.Parse(cardHigh);
            string hexLower;
            string hexUpper;
            hexLower = intCardLow.ToString("X8");
            hexUpper = intCardHigh.ToString("X2") + hexLower;
            long number = Convert.ToInt64(hexUpper, 16);
            cardNumber = number.ToString();
        }

        /// <summary>
        /// Returns the single integer result of query as text in outId. A NULL result gives false
        /// with outId unchanged. A query matching no row also ends in false, through the logged
        /// exception from the int cast.
        /// </summary>
        private bool GetScalarFromDatabase(string query, ref string outId)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    OleDbCommand comm = new OleDbCommand(query, connection);
                    try
                    {
                        connection.Open();
                        if (comm.ExecuteScalar() == DBNull.Value)
                        {
                            retValue = false;
                        }
                        else
                        {
                            outId = ((int)comm.ExecuteScalar()).ToString();
                            retValue = true;
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("GetScalarFromDatabase: " + ex.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Appends the idName column of every returned row to idList as text; the list is not
        /// cleared first. An empty result or a missing table clears ReadersAllowed on all of this
        /// parent's controllers. The result is true whenever the table was filled, even with no
        /// rows.
        /// </summary>
        private bool GetVectorFromDatabase(string cmdStr, string tables, string idName, ref List<string> idList)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {

                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(cmdStr, connection);
                        objOleDBDataAdapter.Fill(objDataSet, tables);
                        DataTable objDataTable = objDataSet.Tables[tables];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                idList.Add(dtRow[idName].ToString());
                            }
                            if (idList.Count() == 0)
                            {
                                SetAllReadersNotAllowed();
                            }

                            retValue = true;
                        }
                        else
                        {
                            SetAllReadersNotAllowed();
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("GetVectorFromDatabase: " + ex.Message);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads two fields from the first row only. The connection is never opened explicitly
        /// because DataAdapter.Fill opens and closes it itself. No rows makes Rows[0] throw, and a
        /// non-numeric second field makes int.Parse throw; both are logged and give false.
        /// </summary>
        private bool GetScalarsFromDatabase(string query, string tables, string fieldName1, string fieldName2, ref string field1, ref int field2)
        {
            bool retValue = false;
            if (IsDatabaseExists)
            {
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query, connection);
                        objOleDBDataAdapter.Fill(objDataSet, tables);
                        DataTable objDataTable = objDataSet.Tables[tables];
                        if (objDataTable != null)
                        {
                            field1 = objDataTable.Rows[0][fieldName1].ToString();
                            field2 = int.Parse(objDataTable.Rows[0][fieldName2].ToString());

                            retValue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogsTools.AddLogToFile("GetScalarsFromDatabase: " + ex.Message);
                    }
                }
            }
            return retValue;
        }
        /// <summary>
        /// Clears the reader permission on every KaDeControlerBase child of this parent id.
        /// GetReadersAllowedInAccessGroups then sets it again only for controllers reached through
        /// an access group.
        /// </summary>
        public void SetAllReadersNotAllowed()
        {
            // les portes ne sont plus temps valides
            List<AppObject> LCont = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id).Where(c => c is KaDeControlerBase).ToList();
            foreach(AppObject cont in LCont)
            {
                (cont as KaDeControlerBase).ReadersAllowed = false;
            }
        }
        #endregion

        #region Persons
        /// <summary>
        /// Cards seen during the current ReadPersonsFromDatabase pass. CheckAndDeleteCards consumes
        /// it and then clears it.
        /// </summary>
        List<string[]> cardsList;
        /// <summary>
        /// Loads every employee and card pair ordered by EmployeeID. Each pair is mirrored into
        /// Persons and recorded as seen. Persons then removes cards of this parent that were not
        /// seen, and the store is saved once. The connection is closed right after Fill because the
        /// rest works on the in-memory table and on photo files.
        /// </summary>
        public void ReadPersonsFromDatabase(bool update)
        {
            if (IsDatabaseExists)
            {
                string query = "SELECT Card.EmployeeID, Card.CardHigh, Card.CardLow, EmployeeName, Photo FROM Employee INNER JOIN Card ON ( Card.EmployeeID = Employee.EmployeeID ) ORDER BY Card.EmployeeID";

                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter(query, connection);
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.Fill(objDataSet, EMPLOYEE);
                        connection.Close();

                        
                        if (cardsList == null)
                        {
                            cardsList = new List<string[]>();
                        }
                        DataTable objDataTable = objDataSet.Tables[EMPLOYEE];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                CheckAndAddCard(dtRow[EMPLOYEEID].ToString(), dtRow[EMPLOYEENAME].ToString(),
                                    dtRow[CARDHIGH].ToString(), dtRow[CARDLOW].ToString(), dtRow[PHOTO].ToString(), update);
                                GetNewKaDeCards(dtRow[EMPLOYEEID].ToString(), dtRow[EMPLOYEENAME].ToString(),
                                    dtRow[CARDHIGH].ToString(), dtRow[CARDLOW].ToString());
                            }
                        }
                        // Runs only after the whole loop, so cards are removed only when every row
                        // has been processed. An exception in the loop skips both the removal and
                        // the save.
                        CheckAndDeleteCards();
                        Persons.Instance.Save();
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("ReadPersonsFromDatabase: " + ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Devices
        /// <summary>
        /// Rebuilds the device model in five passes over one connection: controllers, doors, alarm
        /// point names, alarm week ids and week schedules. Controllers must be loaded first,
        /// because doors and alarm rows attach to the controller with the same CtrlID, and rows
        /// whose CtrlID matches no loaded controller are ignored.
        /// </summary>
        public void ReadDevicesFromDatabase()
        {
            if (IsDatabaseExists)
            {
                string query;
                string query1;
                string query2;
                string query3;
                string query4;

                query = "SELECT CtrlID, CtrlName, CommString, DoorNum, CommAddress, CommMode, CtrlType FROM Controller";
                query1 = "SELECT DoorID, DoorName, CtrlID, Ordinal FROM Door";
                query2 = "SELECT CtrlID, NameIn1, NameIn2, NameIn3, NameIn4," +
                               "NameOut1,NameOut2,NameOut3,NameOut4,NameOut5, " +
                               "NameInEx1,NameInEx2,NameInEx3,NameInEx4,NameOutEx1,NameOutEx2,NameOutEx3,NameOutEx4 FROM Alarm";
                query3 = "SELECT CtrlID, In1WeekID, In2WeekID, In3WeekID, In4WeekID, InEx1WeekID,InEx2WeekID,InEx3WeekID,InEx4WeekID FROM Alarm";
                query4 = "SELECT WeekID, WeekName,W0Seg1,W0Seg2,W0Seg3,W1Seg1,W1Seg2,W1Seg3,W2Seg1,W2Seg2,W2Seg3,W3Seg1,W3Seg2,W3Seg3,W4Seg1,W4Seg2,"+
                             " W4Seg3,W5Seg1, W5Seg2, W5Seg3, W6Seg1, W6Seg2, W6Seg3 FROM WeekSchedule";

                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query, connection);

                        DataSet objDataSet = new DataSet();
                        // The LDbControllers getter never returns null, so in practice the list is
                        // cleared and refilled here.
                        if (this.LDbControllers == null)
                        {
                            this.LDbControllers = new List<DbController>();
                        }
                        else
                        {
                            this.LDbControllers.Clear();
                        }
                        objOleDBDataAdapter.Fill(objDataSet, CONTROLLER);
                        DataTable objDataTable = objDataSet.Tables[CONTROLLER];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                long idCont;
                                // TryParse leaves 0 when a column is NULL or not numeric. A CtrlID
                                // of 0 therefore drops the controller, while other fields simply
                                // become 0.
                                long.TryParse(dtRow[CTRLID].ToString(), out idCont);
                                long doorNum;
                                long.TryParse(dtRow[DOORNUM].ToString(), out doorNum);
                                int commAdd;
                                int.TryParse(dtRow[COMMADDRESS].ToString(), out commAdd);
                                int commMode;
                                int.TryParse(dtRow[COMMMODE].ToString(), out commMode);
                                long CtrlType;
                                long.TryParse(dtRow[CTRLTYPE].ToString(), out CtrlType);
                                if(idCont != 0)
                                   LDbControllers.Add(new DbController(idCont, dtRow[CTRLNAME].ToString(), doorNum, dtRow[COMMSTRING].ToString(), commAdd, commMode, CtrlType));
                            }
                        }
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query1, connection);
                        objOleDBDataAdapter.Fill(objDataSet, DOOR);
                        objDataTable = objDataSet.Tables[DOOR];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                long idCont;
                                long.TryParse(dtRow[CTRLID].ToString(), out idCont);
                                long idDoor;
                                long.TryParse(dtRow[DOORID].ToString(), out idDoor);
                                int ordinal;
                                int.TryParse(dtRow[ORDINAL].ToString(), out ordinal);
                                // Door names are prefixed with the controller name, and the
                                // zero-based Ordinal becomes a one-based number: ordinal 0 is door
                                // 1.
                                DbController c = LDbControllers.Cast<DbController>().Where(dbc => dbc.Id == idCont).FirstOrDefault();
                                if (c != null) { 
                                    c.LDbDoors.Add(new DbDoor(idDoor, c.Name+ "-" +dtRow[DOORNAME].ToString(), ordinal+1));
                                }
                            }
                        }

                        // Each Alarm row adds, to its controller, four detectors (NameIn1 to
                        // NameIn4), four extra inputs, five outputs and four extra outputs. Each
                        // is numbered from 1 and prefixed with the controller name.
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query2, connection);
                        objOleDBDataAdapter.Fill(objDataSet, ALARM);
                        objDataTable = objDataSet.Tables[ALARM];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                long idCont;
                                long.TryParse(dtRow[CTRLID].ToString(), out idCont);
                                DbController c = LDbControllers.Cast<DbController>().Where(dbc => dbc.Id == idCont).FirstOrDefault();
                                if (c != null)
                                {
                                    for (int iInput = 0; iInput < 4; iInput++)
                                    {
                                        c.LDbDetectors.Add(new DbDetector( c.Name +"-" + dtRow[NAMEIN + (iInput + 1).ToString()].ToString(), (iInput + 1)));
                                    }
                                    for (int iInput = 0; iInput < 4; iInput++)
                                    {
                                        c.LDbExInputs.Add(new DbExInput(c.Name + "-" + dtRow[NAMEINEX + (iInput + 1).ToString()].ToString(), (iInput + 1)));                                        
                                    }
                                    for (int iInput = 0; iInput < 5; iInput++)
                                    {
                                        c.LDbOutptus.Add(new DbOutput(c.Name + "-" + dtRow[NAMEOUT + (iInput + 1).ToString()].ToString(), (iInput + 1)));                                        
                                    }
                                    for (int iInput = 0; iInput < 4; iInput++)
                                    {
                                        c.LDbExOutputs.Add(new DbExOutput(c.Name + "-" + dtRow[NAMEOUTEX + (iInput + 1).ToString()].ToString(), (iInput + 1)));
                                    }
                                }
                            }
                        }
                        // A fresh DataSet keeps these rows apart from the name rows already stored
                        // under the same Alarm table name. Filling into the old table would merge
                        // the two column sets into one table.
                        DataSet objDataSet1 = new DataSet();
                        
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query3, connection);
                        objOleDBDataAdapter.Fill(objDataSet1, ALARM);
                        objDataTable = objDataSet1.Tables[ALARM];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                long idCont;
                                long.TryParse(dtRow[CTRLID].ToString(), out idCont);
                                DbController c = LDbControllers.Cast<DbController>().Where(dbc => dbc.Id == idCont).FirstOrDefault();
                                if (c != null)
                                {
                                    // nb counts positions in the list. A detector at position k
                                    // gets column In{k}WeekID only if its own number is k, which
                                    // holds for the lists just built in order 1 to 4.
                                    int nb = 1;
                                    foreach(DbDetector det in c.LDbDetectors)
                                    {
                                       if(det.DetectorNb  == nb)
                                       {
                                            long idWeek;
                                            long.TryParse(dtRow["In" + nb.ToString() + "WeekID"].ToString(), out idWeek);
                                            det.WeekDbId = idWeek;
                                        }
                                        nb++;
                                    }
                                    nb = 1;
                                    foreach (DbExInput det in c.LDbExInputs)
                                    {
                                        if (det.InputNb == nb)
                                        {
                                            long idWeek;
                                            long.TryParse(dtRow["InEx" + nb.ToString() + "WeekID"].ToString(), out idWeek);
                                            det.WeekDbId = idWeek;
                                        }
                                        nb++;
                                    }
                                }
                            }
                        }

                        // Week schedules are replaced entirely on each read, and each
                        // DbWeekSchedule reads its own fields from the row.
                        this.LDbWeekSchedules.Clear();
                        DataSet objDataSet2 = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query4, connection);
                        objOleDBDataAdapter.Fill(objDataSet2, "WeekSchedule");
                        objDataTable = objDataSet2.Tables["WeekSchedule"];
                        if (objDataTable != null){
                            foreach (DataRow dtRow in objDataTable.Rows){
                                LDbWeekSchedules.Add(new DbWeekSchedule(dtRow));
                            }
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("ReadDevicesFromDatabase: " + ex.Message);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Follows access group to EmployeesReader, then Reader, Door and Controller. Each
        /// controller reached, matched by CommString as IP and by CommAddress, gets ReadersAllowed
        /// set to true. Nothing is cleared first except when the group has no readers, in which
        /// case GetVectorFromDatabase clears all controllers. The result is true whenever the
        /// reader list query succeeded, even if no controller matched. The id values placed into
        /// the query texts come from integer columns or an int parameter.
        /// </summary>
        public bool GetReadersAllowedInAccessGroups(int cardAccessGroupId)
        {
            string doorId = "";
            string ctrlId = "";
            string ctrlIP = "";
            int ctrlAddress = 0;
            List<string> readerIds = new List<string>();
            bool retValue = false;
            // rechercher les portes du user. GroupID
            if (GetVectorFromDatabase("SELECT ReaderID FROM EmployeesReader WHERE EmployeesID = " + cardAccessGroupId.ToString(), "EmployeesReader", "ReaderID", ref readerIds))
            {
                foreach (string readerId in readerIds)
                {
                    if (GetScalarFromDatabase("SELECT DoorID FROM Reader WHERE ReaderID = " + readerId, ref doorId))
                    {
                        if (GetScalarFromDatabase("SELECT CtrlID FROM Door WHERE DoorID = " + doorId, ref ctrlId))
                        {
                            if (GetScalarsFromDatabase("SELECT CommString, CommAddress FROM Controller WHERE CtrlID = " + ctrlId, CONTROLLER, COMMSTRING, COMMADDRESS, ref ctrlIP, ref ctrlAddress))
                            {
                                AppObject cont = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id).Where(c => c is KaDeControlerBase && (c as KaDeControlerBase).IP == ctrlIP && (c as KaDeControlerBase).Address == ctrlAddress).FirstOrDefault();
                                if (cont != null)
                                {
                                    (cont as KaDeControlerBase).ReadersAllowed = true;
                                }
                            } 
                        }         
                    }
                }
                // les portes sont maintenant valides
                retValue = true;
            }
            return retValue;
        }

        #region used in KaDe card form
        /// <summary>
        /// Returns the access groups as id and name pairs. The list is empty when the database file
        /// is missing or the query fails.
        /// </summary>
        public List<CardSettings> GetCardAccessGroup()
        {
            List<CardSettings> cardAccessGroupList = new List<CardSettings>();
            if (IsDatabaseExists)
            {
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    string query;
                    query = "SELECT EmployeesID, EmployeesName FROM Employees";
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query, connection);
                        objOleDBDataAdapter.Fill(objDataSet, EMPLOYEES);
                        DataTable objDataTable = objDataSet.Tables[EMPLOYEES];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                cardAccessGroupList.Add(new CardSettings(dtRow[EMPLOYEESID].ToString(), dtRow[EMPLOYEESNAME].ToString()));
                            }
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("KaDe GetCardAccessGroup: " + ex.Message);
                    }
                }
            }
            return cardAccessGroupList;
        }

        /// <summary>
        /// Returns the departments as id and name pairs, empty on a missing file or an error.
        /// GetDepartmentId searches this list for a department's id.
        /// </summary>
        public List<CardSettings> GetDepartments()
        {
            List<CardSettings> departmentList = new List<CardSettings>();
            if (IsDatabaseExists)
            {
                string query;
                query = "SELECT DepartmentID, DepartmentName FROM Department";

                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query, connection);
                        objOleDBDataAdapter.Fill(objDataSet, DEPARTMENT);
                        DataTable objDataTable = objDataSet.Tables[DEPARTMENT];
                        if (objDataTable != null)
                        {
                            foreach (DataRow dtRow in objDataTable.Rows)
                            {
                                departmentList.Add(new CardSettings(dtRow[DEPARTMENTID].ToString(), dtRow[DEPARTMENTNAME].ToString()));
                            }
                        }
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("KaDe GetDepartments: " + ex.Message);
                    }
                }
            }
            return departmentList;
        }
        #endregion

        #region used in KaDe card loader

        /// <summary>
        /// Adds an employee and a card. It returns -8 when the card already belongs to an employee,
        /// -1 when the highest id cannot be read or the database write fails, and 0 on success. The
        /// new EmployeeId is the highest existing id plus 1: for example, 41 gives 42, and an empty
        /// table gives 1. It is written back into cardParams so the later steps use it.
        /// </summary>
        public int AddCard(CardParameters cardParams, string filePath)
        {
            string query = "INSERT INTO Employee (EmployeeName, Code, DepartmentID, Gender, BirthDay, Photo, [Password], EmployeesID, Flag, ValidDate, ValidNum, ModifyFlag, EmployeeID) " +
                                "VALUES (@EmployeeName, @Code, @DepartmentID, @Gender, @Birthday, @Photo, @KeypadCode, @EmployeesID, @Flag, @ValidDate, @ValidNum, @ModifyFlag, @EmployeeID)";
            string query1 = "INSERT INTO Card (CardState, EmployeeID, CardLow, CardHigh, AddTime, AddNum) VALUES (@CardState, @EmployeeID, @CardLow, @CardHigh, @AddTime, @AddNum)";
            string query2 = "UPDATE Card SET EmployeeID = @EmpoyeeID WHERE CardLow = @CardLow AND CardHigh = @CardHigh";

            int intEmployeeId = 0;
            int intCardExists = 0;
            int intCardLow = 0, intCardHigh = 0;

            // The split here serves only the existence check. intCardExists carries the result, 0
            // or -1, into CardOperation to choose between inserting a card row and linking an
            // existing one.
            ConvertCardNumberToHighLow(cardParams.CardNumber, ref intCardLow, ref intCardHigh);
            if (!IfCardExists(intCardLow, intCardHigh, ref intCardExists))
            {
                if (GetMaxEmployeeID(ref intEmployeeId))
                {
                    cardParams.EmployeeId = (intEmployeeId + 1).ToString();
                    int retValue = CardOperation(query, query1, query2, "KaDe AddCard: ", 1, cardParams, filePath, intCardExists) ? 0 : -1;
                    // Photo and Persons synchronisation runs even when CardOperation failed, and
                    // exceptions from its file copy reach the caller.
                    AddCardPhotoFile(cardParams, filePath);
                    return retValue;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -8;
            }
        }

        /// <summary>
        /// Updates the Employee row and the card state for the employee, then applies the photo
        /// change. Passing 0 for intCardExists makes the second statement the CardState update, and
        /// operation 2 binds EmployeeID as the given string.
        /// </summary>
        public bool ModifyCard(CardParameters cardParams, string filePath)
        {
            string query = "UPDATE Employee SET EmployeeName = @EmployeeName, Code = @Code, DepartmentID = @DepartmentID, Gender = @Gender, Birthday = @Birthday, " +
                "Photo = @Photo, [Password] = @KeypadCode, EmployeesID = @EmployeesID, Flag = @Flag, ValidDate = @ValidDate " +
                "WHERE EmployeeID = @EmployeeID";
            string query1 = "UPDATE Card SET CardState = @CardState WHERE EmployeeID = @EmployeeID";
            
            bool retValue = CardOperation(query, query1, "", "KaDe ModifyCard: ", 2, cardParams, filePath, 0);
            ModifyPhotoFile(cardParams, filePath);
            return retValue;
        }

        /// <summary>
        /// Deletes event records first, then the employee, then the card, all filtered by the same
        /// EmployeeID. The photo files are deleted afterwards whatever the database result.
        /// </summary>
        public bool DeleteCard(Person person, string employeeId)
        {
            List<string> cmdStrList = new List<string>();
            cmdStrList.Add("DELETE FROM EventRecord WHERE EmployeeID = @EmployeeID");
            cmdStrList.Add("DELETE FROM EventRecordRT WHERE EmployeeID = @EmployeeID");
            cmdStrList.Add("DELETE FROM Employee WHERE EmployeeID = @EmployeeID");
            cmdStrList.Add("DELETE FROM Card WHERE EmployeeID = @EmployeeID");

            bool retValue = CardOperation(cmdStrList, "KaDe DeleteCard: ", 0, employeeId);
            DeletePhotoFile(person, employeeId);
            return retValue;
        }

        /// <summary>
        /// Fills a new CardParameters for the card whose decimal number equals cardNumber and
        /// mirrors that card, with a forced photo refresh, into Persons. ErrorCode is 0 once the
        /// query has run, even when no row matched, and -4 when the file is missing or any step
        /// throws.
        /// </summary>
        public void GetCardInfoPicture(string cardNumber, ref CardParameters cardParams, long personId)
        {
            cardParams = new CardParameters();
            DateTime dt = new DateTime();
            
            string cardnumber = "";
            if (IsDatabaseExists)
            {
                string cardHigh, cardLow;
                // The LEFT JOIN keeps employees that have no department; their DepartmentName then
                // reads as "".
                string query = @"SELECT Department.DepartmentName, Card.EmployeeID, Card.CardHigh, Card.CardLow, EmployeeName, Code, Gender, Birthday, Photo, Password, " +
                                "Employee.EmployeesID, Flag, ValidNum, ValidDate, ModifyFlag FROM ((Employee INNER JOIN Card ON ( Card.EmployeeID = Employee.EmployeeID )) " +
                                "LEFT JOIN Department ON (Department.DepartmentID = Employee.DepartmentID))";
                using (OleDbConnection connection = new OleDbConnection(connectionString))
                {
                    try
                    {
                        connection.Open();
                        OleDbDataAdapter objOleDBDataAdapter = new OleDbDataAdapter();
                        DataSet objDataSet = new DataSet();
                        objOleDBDataAdapter.SelectCommand = new OleDbCommand(query, connection);
                        objOleDBDataAdapter.Fill(objDataSet, EMPLOYEE);
                        DataTable objDataTable = objDataSet.Tables[EMPLOYEE];
                        if (objDataTable != null){
                            foreach (DataRow dtRow in objDataTable.Rows){
                                cardHigh = dtRow[CARDHIGH].ToString();
                                cardLow = dtRow[CARDLOW].ToString(); 
                                ConvertHighLowToCardNumber(cardLow, cardHigh, ref cardnumber);
                                // The compare is plain text, so cardNumber must be in the form
                                // ConvertHighLowToCardNumber produces: decimal with no leading
                                // zeros. Each row is converted until the first match, which ends
                                // the loop.
                                if(cardNumber ==cardnumber)
                                {
                                    cardParams.DeviceId = id;
                                    cardParams.PersonId = personId;
                                    cardParams.CardNumber = cardnumber;
                                    cardParams.EmployeeId = dtRow[EMPLOYEEID].ToString();
                                    cardParams.UserName = dtRow[EMPLOYEENAME].ToString();
                                    cardParams.Code = dtRow[CODE].ToString();
                                    // byte.Parse throws on a NULL or non-numeric Gender. That
                                    // lands in the catch and sets ErrorCode to -4.
                                    cardParams.Gender =  byte.Parse(dtRow[GENDER].ToString());
                                    cardParams.KeypadCode = dtRow[PASSWORD].ToString();
                                    // A stored password means the card waits for keypad entry:
                                    // WaitForKeypad is "1"; with no password it is "0".
                                    if (cardParams.KeypadCode == "")
                                    {
                                       cardParams.WaitForKeypad = "0";
                                    }
                                    else
                                    {
                                       cardParams.WaitForKeypad = "1";
                                    }
                                    int nparam;
                                    // This decodes the bits CardOperation encodes. For example,
                                    // Flag 9 gives FirstCard true, PermitDismissSecurity false and
                                    // UsingEndDate "1". A NULL or non-numeric flag clears all
                                    // three.
                                    if (int.TryParse(dtRow[FLAG].ToString(), out nparam))
                                    {
                                        cardParams.FirstCard = (nparam & 0x0001) == 0x0001;
                                        cardParams.PermitDismissSecurity = (nparam & 0x0002) == 0x0002;
                                        cardParams.UsingEndDate = (nparam & 0x0008) == 0x0008 ? "1" : "0";
                                    }
                                    else
                                    {
                                        cardParams.FirstCard = false;
                                        cardParams.PermitDismissSecurity = false;
                                        cardParams.UsingEndDate = "0";
                                    }

                                    cardParams.EndDate = dtRow[VALIDDATE].ToString();
                                    if (DateTime.TryParse(cardParams.EndDate, out dt))
                                    {
                                        // A default DateTime leaves the raw text as it was. Any
                                        // other end date is reformatted day-month-year with the
                                        // minutes forced to 00, so a time of 14:37 shows as 14:00.
                                        if (dt != new DateTime())
                                            cardParams.EndDate = dt.ToString("dd-MM-yy HH:00");
                                    }
                                    cardParams.DateOfBirth = dtRow[BIRTHDAY].ToString();
                                    if (DateTime.TryParse(cardParams.DateOfBirth, out dt))
                                    {
                                        // The birthday is reformatted as day-month-year without a
                                        // time. Text that does not parse as a date is kept as
                                        // read.
                                        if (dt != new DateTime())
                                            cardParams.DateOfBirth = dt.ToString("dd-MM-yy");
                                    }
                                    cardParams.Department = dtRow[DEPARTMENTNAME].ToString();
                                    // A NULL or non-numeric group id becomes access group 0.
                                    if (int.TryParse(dtRow[EMPLOYEESID].ToString(), out nparam))
                                    {
                                        cardParams.CardAccessGroupId = nparam;
                                    }
                                    else
                                    {
                                        cardParams.CardAccessGroupId = 0;
                                    }

                                    // update is true, so the card's photo is re-saved from the
                                    // database folder with a fresh timestamp, and Persons is saved
                                    // before the loop stops.
                                    CheckAndAddCard(cardParams.EmployeeId, cardParams.UserName, cardHigh, cardLow, dtRow[PHOTO].ToString(), true);
                                    Persons.Instance.Save();
                                    break;
                                }
                            }
                        }
                        cardParams.ErrorCode = 0;
                    }
                    catch (Exception ex){
                        LogsTools.AddLogToFile("KaDe GetCardInfoPicture: " + ex.Message);
                        cardParams.ErrorCode = -4; ;
                    }
                }            
            }
            else
            {
                cardParams.ErrorCode = -4;
            }
        }
        #endregion
    }
}
