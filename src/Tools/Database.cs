/*
 * Stores app state in SQLite files on the device through sqlite-net, all placed in the Personal
 * folder. AutoLoginDB is static and works on Autologin.db; the three instance classes share
 * UserFile.db, with one table each. Every method that touches a file opens its own connection and
 * disposes it before returning, so no connection outlives a call. The state they share is
 * TaltaTra.Application.userProfile and agendaData.personalAgenda: Load methods overwrite them from
 * disk and Save methods write them back by creating the table, clearing it and inserting one row.
 * SQLiteException is caught inside each method and turned into a false, empty or null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using DataClasses;
using TaltaTra;
using Newtonsoft.Json;
using SQLite;
using Path = System.IO.Path;

namespace Tools
{
    /// <summary>
    /// Groups the four storage classes; callers reach the instance ones through the fields below
    /// and AutoLoginDB through its static methods.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Base directory for both database files; being static, it is shared by all nested classes
        /// and is resolved once, when the type is first used.
        /// </summary>
        public static string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Each Database instance gets its own helpers, but they hold no state of their own, so any
        /// two instances read and write the same files.
        /// </summary>
        public UserProfileDatabase userProfileDatabase = new UserProfileDatabase();
        public UserAgendaDatabase userAgendaDatabase = new UserAgendaDatabase();
        public NotificationsDatabase notificationsDatabase = new NotificationsDatabase();

        /// <summary>
        /// Keeps at most one stored credential row in Autologin.db; every member is static.
        /// </summary>
        public class AutoLoginDB
        {

            /// <summary>
            /// Create first so the table exists on a first run, then clear, then insert; the insert
            /// clears again, so the table ends with exactly the one row passed in.
            /// </summary>
            public static void SaveAutoLogin(UserCreds userCreds)
            {
                CreateDataBase();
                DeleteTableAutologin();
                InsertIntoTableAutologin(userCreds);
            }
            /// <summary>
            /// If nothing was saved, or the read failed and gave an empty list, First throws
            /// InvalidOperationException, which is not caught here and reaches the caller.
            /// </summary>
            public static UserCreds LoadAutoLogin()
            {
                List<UserCreds> userCreds = SelectTableAutologin();
                return userCreds.First();
            }

            /// <summary>
            /// CreateTable makes the UserCreds table when the file lacks it and leaves an existing
            /// one in place, so calling this before every save is harmless.
            /// </summary>
            public static bool CreateDataBase()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        connection.CreateTable<UserCreds>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    // Only SQLiteException is caught; any other exception type from opening the
                    // file passes through to the caller.
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Replaces whatever is stored with the given credentials, because the delete runs
            /// before the insert.
            /// </summary>
            public static bool InsertIntoTableAutologin(UserCreds userCreds)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        // The clear runs on its own connections while this one is still open; it
                        // must come first, or the table would gain a second row.
                        DeleteTableAutologin();
                        connection.Insert(userCreds);
                        return true;
                    }
                }
                catch (SQLiteException)
                {
                    // Returns false without writing anything to the console, unlike the other
                    // methods.
                    return false;
                }
            }

            /// <summary>
            /// Reads every row; an SQLite failure gives an empty list rather than null, so callers
            /// can count or enumerate without a null check.
            /// </summary>
            public static List<UserCreds> SelectTableAutologin()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        return connection.Table<UserCreds>().ToList();
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return new List<UserCreds>();
                }
            }

            /// <summary>
            /// Looks the row up by primary key 1; null comes back only when an SQLiteException is
            /// caught.
            /// </summary>
            public static UserCreds TakeAutologinFromDB()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        return connection.Get<UserCreds>(1);
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return null;
                }
            }

            /// <summary>
            /// DeleteAll removes every row but keeps the table, so a later insert needs no new
            /// CreateTable.
            /// </summary>
            public static bool DeleteTableAutologin()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        // These counts come from separate connections opened by
                        // SelectTableAutologin, before and after the delete.
                        var count = SelectTableAutologin().Count;
                        connection.DeleteAll<UserCreds>();
                        var newCount = SelectTableAutologin().Count;
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
            /// <summary>
            /// Returns true when the query runs without an SQLiteException; the matching rows are
            /// not handed back, so true does not mean a row was found.
            /// </summary>
            public static bool SelectQueryTableAutologin(int localID)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "Autologin.db")))
                    {
                        // The localID value is bound to the placeholder, not pasted into the SQL
                        // text.
                        connection.Query<UserCreds>("SELECT * FROM UserCreds Where localId=?", localID);
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Keeps the single saved UserProfile row in UserFile.db and copies profiles into
        /// TaltaTra.Application.userProfile.
        /// </summary>
        public class UserProfileDatabase
        {
            /// <summary>
            /// Copies each received field into the shared in-memory profile, then persists it.
            /// Numeric fields arrive as strings and are converted only when not empty:
            /// professionSince "2015" becomes 2015, while "" leaves the earlier int value in place.
            /// A non-numeric string such as "abc" makes Convert.ToInt32 throw FormatException,
            /// which is not caught, so the profile is left half copied and nothing is written to
            /// disk.
            /// </summary>
            public void SaveUserProfile(RetrievedUserProfile userProf)
            {
                TaltaTra.Application.userProfile.tokenProfile = userProf.TokenProfile;
                TaltaTra.Application.userProfile.linkedInURL = userProf.linkedInURL;
                TaltaTra.Application.userProfile.imageUrl = userProf.imageURL;
                TaltaTra.Application.userProfile.name = userProf.name;
                TaltaTra.Application.userProfile.lastName = userProf.lastName;
                TaltaTra.Application.userProfile.profession = userProf.profession;
                TaltaTra.Application.userProfile.professionPlace = userProf.professionPlace;
                // A null string is not equal to "" and goes on to Convert.ToInt32, which returns 0
                // for null.
                if (userProf.professionSince != "")
                    TaltaTra.Application.userProfile.professionSince = Convert.ToInt32(userProf.professionSince);
                TaltaTra.Application.userProfile.nationality_1 = userProf.nationality_1;
                TaltaTra.Application.userProfile.nationality_2 = userProf.nationality_2;
                TaltaTra.Application.userProfile.language_1 = userProf.language_1;
                TaltaTra.Application.userProfile.language_2 = userProf.language_2;
                TaltaTra.Application.userProfile.language_3 = userProf.language_3;
                TaltaTra.Application.userProfile.language_4 = userProf.language_4;
                TaltaTra.Application.userProfile.acExpName_1 = userProf.acExpName_1;
                TaltaTra.Application.userProfile.acExpPlace_1 = userProf.acExpPlace_1;
                if (userProf.acExpTimeFrom_1 != "")
                    TaltaTra.Application.userProfile.acExpTimeFrom_1 = Convert.ToInt32(userProf.acExpTimeFrom_1);
                if (userProf.acExpTimeTo_1 != "")
                    TaltaTra.Application.userProfile.acExpTimeTo_1 = Convert.ToInt32(userProf.acExpTimeTo_1);
                TaltaTra.Application.userProfile.acExpName_2 = userProf.acExpName_2;
                TaltaTra.Application.userProfile.acExpPlace_2 = userProf.acExpPlace_2;
                if (userProf.acExpTimeFrom_2 != "")
                    TaltaTra.Application.userProfile.acExpTimeFrom_2 = Convert.ToInt32(userProf.acExpTimeFrom_2);
                if (userProf.acExpTimeTo_2 != "")
                    TaltaTra.Application.userProfile.acExpTimeTo_2 = Convert.ToInt32(userProf.acExpTimeTo_2);
                TaltaTra.Application.userProfile.acExpName_3 = userProf.acExpName_3;
                TaltaTra.Application.userProfile.acExpPlace_3 = userProf.acExpPlace_3;
                TaltaTra.Application.userProfile.wExpName_1 = userProf.wExpName_1;
                TaltaTra.Application.userProfile.wExpPlace_1 = userProf.wExpPlace_1;
                if (userProf.wExpTimeFrom_1 != "")
                    TaltaTra.Application.userProfile.wExpTimeFrom_1 = Convert.ToInt32(userProf.wExpTimeFrom_1);
                if (userProf.wExpTimeTo_1 != "")
                    TaltaTra.Application.userProfile.wExpTimeTo_1 = Convert.ToInt32(userProf.wExpTimeTo_1);
                TaltaTra.Application.userProfile.wExpName_2 = userProf.wExpName_2;
                TaltaTra.Application.userProfile.wExpPlace_2 = userProf.wExpPlace_2;
                if (userProf.wExpTimeFrom_2 != "")
                    TaltaTra.Application.userProfile.wExpTimeFrom_2 = Convert.ToInt32(userProf.wExpTimeFrom_2);
                if (userProf.wExpTimeTo_2 != "")
                    TaltaTra.Application.userProfile.wExpTimeTo_2 = Convert.ToInt32(userProf.wExpTimeTo_2);
                TaltaTra.Application.userProfile.wExpName_3 = userProf.wExpName_3;
                TaltaTra.Application.userProfile.wExpPlace_3 = userProf.wExpPlace_3;
                if (userProf.wExpTimeFrom_3 != "")
                    TaltaTra.Application.userProfile.wExpTimeFrom_3 = Convert.ToInt32(userProf.wExpTimeFrom_3);
                TaltaTra.Application.userProfile.merit_1 = userProf.merit_1;
                TaltaTra.Application.userProfile.merit_2 = userProf.merit_2;
                TaltaTra.Application.userProfile.merit_3 = userProf.merit_3;
                TaltaTra.Application.userProfile.merit_4 = userProf.merit_4;
                TaltaTra.Application.userProfile.skill_1 = userProf.skill_1;
                TaltaTra.Application.userProfile.skill_2 = userProf.skill_2;
                TaltaTra.Application.userProfile.skill_3 = userProf.skill_3;
                TaltaTra.Application.userProfile.skill_4 = userProf.skill_4;
                // Same create, clear, insert order as the autologin save; the table always ends
                // with the single row just copied.
                CreateDataBase();
                DeleteTableUserProfile();
                InsertIntoTableUserProfile(TaltaTra.Application.userProfile);
            }

            /// <summary>
            /// Persists the shared profile as it already stands, for callers that changed its
            /// fields directly.
            /// </summary>
            public void SaveUserProfile()
            {
                CreateDataBase();
                DeleteTableUserProfile();
                InsertIntoTableUserProfile(TaltaTra.Application.userProfile);
            }
            /// <summary>
            /// An empty table, or a failed read that gave an empty list, makes First throw; the
            /// catch prints it and the shared profile keeps its previous value.
            /// </summary>
            public void LoadUserProfile()
            {
                List<UserProfile> userProf = SelectTableUserProfile();
                try
                {
                    // The row read from disk replaces the shared object itself, so references
                    // taken to the old object beforehand no longer see changes.
                    TaltaTra.Application.userProfile = userProf.First();
                }
                catch(Exception e)
                {
                    Console.WriteLine(e);
                }
                
            }
            /// <summary>
            /// Creates the UserProfile table inside UserFile.db, the same file the agenda and
            /// notification tables use.
            /// </summary>
            public bool CreateDataBase()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.CreateTable<UserProfile>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx",ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Clears the table before inserting, so the stored profile is always replaced rather
            /// than added to.
            /// </summary>
            public bool InsertIntoTableUserProfile(UserProfile _userProfile)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        DeleteTableUserProfile();
                        connection.Insert(_userProfile);
                        return true;
                    }
                }
                catch (SQLiteException)
                {
                    // Returns false with no console output.
                    return false;
                }
            }

            /// <summary>
            /// Gives an empty list, never null, when an SQLiteException occurs.
            /// </summary>
            public List<UserProfile> SelectTableUserProfile()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        return connection.Table<UserProfile>().ToList();
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return new List<UserProfile>();
                }
            }

            /// <summary>
            /// Fetches by primary key 1 and returns null only on a caught SQLiteException.
            /// </summary>
            public UserProfile TakeUserProfileFromDB()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        return connection.Get<UserProfile>(1);
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return null;
                }
            }

            /// <summary>
            /// Overwrites only the columns named in the statement; columns outside it, such as the
            /// skill and merit fields, keep their stored values. When no row has the given id
            /// nothing changes, and the method still returns true.
            /// </summary>
            public bool UpdateTableUserProfile(UserProfile userProfile)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        // One placeholder per argument; the stored row is found by the profile's id.
                        connection.Query<UserProfile>("Update UserProfile set id=?, name=?, lastName=?, profession=?, nationality_1=?, nationality_2=?, language_1=?, language_2=?, language_3=?, language_4=?, interest_1=?, interest_1_more=?, interest_2=?, interest_2_more=?, interest_3=?, interest_3_more=?, interest_4=?, interest_4_more=?, lvl=?, timesUsed=?, rating=? Where id=?",userProfile.id, userProfile.name, userProfile.lastName, userProfile.profession, userProfile.nationality_1, userProfile.nationality_2, userProfile.language_1, userProfile.language_2, userProfile.language_3, userProfile.language_4, userProfile.interest_1, userProfile.interest_1_more, userProfile.interest_2, userProfile.interest_2_more, userProfile.interest_3, userProfile.interest_3_more, userProfile.interest_4, userProfile.interest_4_more, userProfile.lvl, userProfile.timesUsed, userProfile.rating, userProfile.id);
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Removes every stored profile row; the table itself stays.
            /// </summary>
            public bool DeleteTableUserProfile()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        // Both counts are read through SelectTableUserProfile, which opens its own
                        // connections to the same file.
                        var count = SelectTableUserProfile().Count;
                        connection.DeleteAll<UserProfile>();
                        var newCount = SelectTableUserProfile().Count;
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// True means the query ran without an SQLiteException, not that a row with that
            /// localId exists.
            /// </summary>
            public bool SelectQueryTableUserProfile(int localID)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.Query<UserProfile>("SELECT * FROM UserProfile Where localId=?", localID);
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Keeps a single PersonalAgenda row in UserFile.db, mirroring
        /// TaltaTra.Application.agendaData.personalAgenda.
        /// </summary>
        public class UserAgendaDatabase
        {
            /// <summary>
            /// SelectTablePersonalAgenda can return null; First then throws ArgumentNullException,
            /// and on an empty list it throws InvalidOperationException. The catch below handles
            /// both, leaving the in-memory agenda unchanged.
            /// </summary>
            public void LoadUserAgenda()
            {
                List<AgendaData.PersonalAgenda> personalAgendas = SelectTablePersonalAgenda();
                try
                {
                    TaltaTra.Application.agendaData.personalAgenda = personalAgendas.First();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

            }
            /// <summary>
            /// The table is created first so that the delete and insert work on a first run; the
            /// insert clears the table once more before writing.
            /// </summary>
            public void SaveUserAgenda()
            {
                CreateDataBasePersonalAgenda();
                DeleteAllPersonalAgenda();
                InsertIntoTablePersonalAgenda(TaltaTra.Application.agendaData.personalAgenda);
            }
            /// <summary>
            /// Adds the agenda table to the shared UserFile.db when missing, without touching the
            /// profile or notification tables.
            /// </summary>
            public bool CreateDataBasePersonalAgenda()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.CreateTable<AgendaData.PersonalAgenda>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
            /// <summary>
            /// Clears only the PersonalAgenda table, not UserProfile.
            /// </summary>
            public bool DeleteTablePersonalAgenda()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        // This read goes through SelectTablePersonalAgenda, which opens its own
                        // connection to the same file.
                        var count = SelectTablePersonalAgenda().Count;
                        connection.DeleteAll<AgendaData.PersonalAgenda>();
                        var newCount = SelectTablePersonalAgenda().Count;
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
            /// <summary>
            /// Clears the agenda table through DeleteTablePersonalAgenda before the insert, so the
            /// agenda table never holds more than one row.
            /// </summary>
            public bool InsertIntoTablePersonalAgenda(AgendaData.PersonalAgenda personalAgenda)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        // Must run before the insert; without it each save would add another
                        // agenda row.
                        DeleteTablePersonalAgenda();
                        connection.Insert(personalAgenda);
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    // Only SQLiteException is turned into false; other exceptions reach the
                    // caller.
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Unlike the profile and autologin reads, this returns null on an SQLiteException, so
            /// callers must check for null before using the result.
            /// </summary>
            public List<AgendaData.PersonalAgenda> SelectTablePersonalAgenda()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        return connection.Table<AgendaData.PersonalAgenda>().ToList();
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return null;
                }
            }
            /// <summary>
            /// Clears the agenda table directly, without the extra count reads the other delete
            /// makes.
            /// </summary>
            public bool DeleteAllPersonalAgenda()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.DeleteAll<AgendaData.PersonalAgenda>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Stores notifications in UserFile.db. Unlike the other tables, inserts here add rows, so
        /// the table can hold many entries until DeleteAllNotifications clears it.
        /// </summary>
        public class NotificationsDatabase
        {
            /// <summary>
            /// Must run before the first insert; inserting into a file that lacks the table raises
            /// an SQLiteException, and the insert returns false.
            /// </summary>
            public bool CreateDataBaseNotifications()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.CreateTable<NotificationsData>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Appends one row and clears nothing first, so calling it twice with two notifications
            /// leaves two rows.
            /// </summary>
            public bool InsertIntoTableNotifications(NotificationsData notificationsData)
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.Insert(notificationsData);
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Returns every stored notification, or null when an SQLiteException occurs, so
            /// callers must check for null.
            /// </summary>
            public List<NotificationsData> SelectTableNotifications()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        return connection.Table<NotificationsData>().ToList();
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return null;
                }
            }
            /// <summary>
            /// Removes all notification rows and keeps the table, so later inserts need no new
            /// CreateTable.
            /// </summary>
            public bool DeleteAllNotifications()
            {
                try
                {
                    using (var connection = new SQLiteConnection(Path.Combine(folder, "UserFile.db")))
                    {
                        connection.DeleteAll<NotificationsData>();
                        return true;
                    }
                }
                catch (SQLiteException ex)
                {
                    Console.WriteLine("SQLiteEx", ex.Message);
                    return false;
                }
            }
        }
    }
}
