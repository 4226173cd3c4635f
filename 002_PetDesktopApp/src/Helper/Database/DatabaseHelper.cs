/*
 * Stores data in a SQLite file beside the application in two tables: game ids mapped to app
 * addresses, and date tuples mapped to an update time and a content string. Every method is static
 * and opens, uses and disposes its own connection. The write methods create their table if it is
 * missing and then upsert, so a repeated key replaces the old values. The read methods never
 * create anything: a missing file or table yields an empty string or null, and every other failure
 * is logged or reported and also returns that empty result, so callers never see an exception.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PetDesktopApp.Helper.Log;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Helper.Volc;

namespace PetDesktopApp.Helper.Database;

public class DatabaseHelper
{
    /// <summary>
    /// A static constructor runs before this class's first use, so the variable is set before any
    /// connection opens here. It is a process-wide environment variable, so it also affects any
    /// other SQLite code in the process.
    /// </summary>
    static DatabaseHelper(){
        //关闭SQLite的配置文件查找
        Environment.SetEnvironmentVariable("SQLite_NoConfigure", "1");
    }
    private static string GetConnectionString(){
        // Based on the application's base directory, not the working directory, so the file's
        // location does not depend on how the app was launched.
        string directory = AppDomain.CurrentDomain.BaseDirectory;
        string file = Path.Combine(directory, "GameLibraryDBFromBrinoro.db");
        return $"Data Source={file};Version=3;";
    }

    /// <summary>
    /// 插入游戏地址数据库内容
    /// </summary>
    /// <param name="gameId"></param>
    /// <param name="appAddress"></param>
    /// <returns></returns>
    public static bool DataBaseInsert(int gameId, string appAddress)
    {
        var connectionString  = GetConnectionString();
        try
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                // Opening a connection to a file that does not exist creates an empty database,
                // which is why inserts work on first run.
                connection.Open();

                // 创建表格（如果尚不存在）
                string createTableQuery = @"CREATE TABLE IF NOT EXISTS GameLibraryFromBrinoro (
                                                    GameId INTEGER PRIMARY KEY ,
                                                    AppAddress TEXT
                                                    )";

                using (var command = new SQLiteCommand(createTableQuery, connection))
                {
                    LogUtil.LogInfo("CREATE TABLE",true);
                    // Run on every insert; IF NOT EXISTS makes it a no-op once the table exists.
                    command.ExecuteNonQuery();
                }

                // 插入数据
                string insertQuery = @"INSERT INTO GameLibraryFromBrinoro (GameId, AppAddress)
                                                VALUES (@GameId, @AppAddress)
                                                ON CONFLICT(GameId) 
                                                DO UPDATE SET AppAddress = @AppAddress;";


                using (var command = new SQLiteCommand(insertQuery, connection))
                {
                    command.Parameters.AddWithValue("@GameId", gameId);
                    command.Parameters.AddWithValue("@AppAddress", appAddress);

                    LogUtil.LogInfo($"insert gameid:{gameId}",true);

                    // Upsert: inserting GameId 5 with "a" and then with "b" leaves one row for 5
                    // holding "b".
                    command.ExecuteNonQuery();
                }

                // 关闭连接
                connection.Close();
                // Returns true only after both commands have run; an exception from either one
                // lands in the catch below.
                return true;
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "write in local sqlite error:");
            // The caller learns only that it failed; details go to the log alone.
            return false;
        }

    }


    /// <summary>
    /// 根据gameid查询地址信息
    /// </summary>
    /// <param name="gameid"></param>
    /// <returns></returns>
    public static string DataBaseRead(int gameid){

        var connectionString  = GetConnectionString();
        try{
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                string selectQuery = "SELECT * FROM GameLibraryFromBrinoro WHERE GameId = @gameid";

                using (var command = new SQLiteCommand(selectQuery, connection))
                {
                    command.Parameters.AddWithValue("@gameid", gameid);

                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // 检索数据
                            string fileAddress = reader["AppAddress"].ToString();

                            LogUtil.LogInfo($"LocalData Ready, Use:{gameid}",true);
                            return fileAddress;
                        }
                        else
                        {
                            LogUtil.LogInfo($"No game found with GameId: {gameid}",true);
                            return string.Empty;
                        }
                    }
                }
            }
        }
        catch(SQLiteException ex)
        {
            // These two messages mean nothing has been written yet, so they return silently; other
            // SQLite errors are posted as a read-failure event with the exception text and game
            // id.
            if (ex.Message.ToLowerInvariant().Contains("no such table") || ex.Message.ToLowerInvariant().Contains("unable to open database file")){
                return string.Empty;
            }
            VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_READ_LOCAL_DATABASE_FAILURE, new JObject()
            {
                ["errormessage"] = ex.ToString(),
                ["gameid"] = gameid
            });
            return string.Empty;
        }
        catch(Exception ex)
        {
            // Non-SQLite failures are reported the same way, so every path returns a string and
            // never null.
            VolcDataRequestManager.Instance.Post(VolcEvents.GAME_LIBRARY_READ_LOCAL_DATABASE_FAILURE, new JObject()
            {
                ["errormessage"] = ex.ToString(),
                ["gameid"] = gameid
            });
            return string.Empty;
        }
    }

    public static bool GameWatchInsert(string dateTuple,string updateTime,string dataContent)
    {
        var connectionString  = GetConnectionString();
        try
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                // 创建表格（如果尚不存在）
                string createTableQuery = @"CREATE TABLE IF NOT EXISTS GameWatchTable (
                                                    DateTuple TEXT PRIMARY KEY ,
                                                    UpdateTime TEXT,
                                                    DataContent TEXT
                                                    )";

                using (var command = new SQLiteCommand(createTableQuery, connection))
                {
                    // Same create-if-missing step as in DataBaseInsert, for the watch table.
                    command.ExecuteNonQuery();
                }

                // 插入数据
                string insertQuery = @"INSERT INTO GameWatchTable (DateTuple, UpdateTime, DataContent)
                                                VALUES (@dateTuple, @updateTime, @dataContent)
                                                ON CONFLICT(DateTuple) 
                                                DO UPDATE SET
                                                    UpdateTime = @updateTime,
                                                    DataContent = @dataContent;";
                using (var command = new SQLiteCommand(insertQuery, connection))
                {
                    command.Parameters.AddWithValue("@dateTuple", dateTuple);
                    command.Parameters.AddWithValue("@updateTime", updateTime);
                    command.Parameters.AddWithValue("@dataContent", dataContent);
                    // The full content string is written to the log on every save.
                    LogUtil.LogInfo($"insert watch Game:tuple:{dateTuple} updateTime:{updateTime} dataContent:{dataContent}",true);
                    // Upsert on DateTuple: both UpdateTime and DataContent are replaced for an
                    // existing tuple.
                    command.ExecuteNonQuery();
                }

                // 关闭连接
                connection.Close();
                return true;
            }
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "write in local sqlite error:");
            return false;
        }

    }

    /// <summary>
    /// 根据DateTuple查询观看记录
    /// </summary>
    /// <param name="dataTuple"></param>
    /// <returns></returns>
    public static GameEnterOrWatchInfo? GameWatchRead(string dataTuple)
    {

        var connectionString  = GetConnectionString();
        try
        {
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                string selectQuery = "SELECT * FROM GameWatchTable WHERE DateTuple = @dateTuple";

                using (var command = new SQLiteCommand(selectQuery, connection))
                {
                    command.Parameters.AddWithValue("@dateTuple", dataTuple);

                    using (var reader = command.ExecuteReader())
                    {
                        // DateTuple is the primary key, so at most one row can match and one Read
                        // is enough.
                        if (reader.Read())
                        {
                            // 检索数据
                            GameEnterOrWatchInfo item = new();
                            item.UpdateTime = reader["UpdateTime"].ToString();
                            item.DataContent = reader["DataContent"].ToString();
                            LogUtil.LogInfo($"LocalData Ready, DateTuple:"+ dataTuple,true);
                            return item;
                        }
                        else
                        {
                            // Unlike DataBaseRead, a missing record is logged as an error and null
                            // is returned instead of an empty value.
                            LogUtil.LogError($"No game found with DateTuple: " + dataTuple);
                            return null;
                        }
                    }
                }
            }
        }
        catch (SQLiteException ex)
        {
            if (ex.Message.ToLowerInvariant().Contains("no such table") || ex.Message.ToLowerInvariant().Contains("unable to open database file"))
            {
                return null;
            }
            // Failures here are only logged locally; unlike DataBaseRead, nothing is posted to
            // VolcDataRequestManager.
            LogUtil.LogError(ex,"Read Watch Game Error:");
            return null;
        }
        catch (Exception ex)
        {
            LogUtil.LogError(ex, "Read Watch Game Error:");
            return null;
        }
    }

    /// <summary>
    /// Holds the two stored columns of a GameWatchTable row; DateTuple is not copied back because
    /// the caller already passed it in.
    /// </summary>
    public class GameEnterOrWatchInfo
    {
        public string? UpdateTime { get; set; }
        public string? DataContent { get; set; }
    }
}
