/*
 * Keeps a per-device copy of a bundled SQLite game database and runs the game's reads and writes
 * against it. The constructor copies the packaged file into persistent storage once, and each
 * method that touches the database then creates its own SqliteDatabase on that path, so no
 * connection is shared between calls. InsertWithEncryption stores every cell DES-encrypted and
 * Base64-encoded, and DataReadWithDescryption reverses that with the same key and IV. The other
 * methods keep stage progress, gallery unlocks, exam pass validity and exam scores, using the
 * PlayerPrefs keys "ver", "examNow" and "twm" alongside the tables.
 */
using System;
using UnityEngine;
using System.Text;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// 遊戲資料庫函數
/// </summary>
public class SQLiteFunction
{
    //資料庫名稱
    public static string FileName = "JJBrainJam.sqlite";
    //資料庫路徑
    string sqlpath = Application.persistentDataPath + "/" + FileName;

    //建構子 副本資料庫路徑
    public SQLiteFunction()
    {
        // Points into the assets folder inside the application archive, the URL form Unity uses
        // for packaged files on Android, so the file is fetched through WWW rather than read with
        // File.
        string filepath = "jar:file://" + Application.dataPath + "!/assets/" + FileName;
        string newPath = Application.persistentDataPath + "/" + FileName;
        FileInfo newdbfile = new FileInfo(newPath);

        // The copy happens only when no persistent file exists, so a database already on the
        // device keeps its saved progress; sqlpath already holds the same path from its
        // initializer.
        if (!newdbfile.Exists)
        {
            try
            {
                WWW loadDB = new WWW(filepath);
                // Blocks until the download finishes, because loadDB.bytes is only complete once
                // isDone is true.
                while (!loadDB.isDone) { }
                File.WriteAllBytes(newPath, loadDB.bytes);
                sqlpath = newPath;
            }
            catch (FileNotFoundException ex)
            {
                // Only FileNotFoundException is caught here; any other exception leaves the
                // constructor.
                Console.WriteLine(ex.Message);
            }
        }
        else { sqlpath = newPath; }
    }

    /// <summary>
    /// 資料新增 - 加密法
    /// </summary>
    /// <param name="TableName">資料表名稱</param>
    /// <param name="dt">資料列</param>
    /// <returns></returns>
    public int InsertWithEncryption(string TableName, DataTable dt)
    {
        int AffectedRow = 0;
        // Builds a select over the DataTable's own column names so that testColumn can check the
        // table and columns exist before anything is inserted.
        string QueryString = GetQueryStr(TableName, dt);
        if (testColumn(QueryString))
        {
            SqliteDatabase sqldb = new SqliteDatabase();
            sqldb.Open(sqlpath);
            // Counts rows before inserting so the return value is the difference: 10 rows before
            // and 3 rows in dt gives 13 after, and the method returns 3.
            DataTable tempdt = sqldb.ExecuteQuery("select Count(*)'rowcount' from " + TableName);
            //原有資料列個數
            AffectedRow = int.Parse(tempdt.Rows[0]["rowcount"].ToString());

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // One INSERT statement per row of dt, with the column list taken from dt's columns
                // in order and no trailing comma after the last one.
                string QueryStr = "Insert Into " + TableName + "(";
                for (int columns = 0; columns < dt.Columns.Count; columns++)
                {
                    if (columns == dt.Columns.Count - 1) QueryStr += dt.Columns[columns].ToString();
                    else QueryStr += dt.Columns[columns].ToString() + ",";
                }
                QueryStr += ") values(";
                // Each value is the cell's ToString, encrypted and Base64-encoded; Base64 text
                // uses only letters, digits, '+', '/' and '=', so the single quotes around it
                // always close where intended.
                for (int columns = 0; columns < dt.Columns.Count; columns++)
                {
                    //目前寫死在資料庫內的編碼
                    if (columns == dt.Columns.Count - 1)
                        QueryStr += "'" + desEncryptBase64(dt.Rows[i][dt.Columns[columns].ToString()].ToString()) + "'";
                    else
                        QueryStr += "'" + desEncryptBase64(dt.Rows[i][dt.Columns[columns].ToString()].ToString()) + "',";
                }
                QueryStr += ");";
                sqldb.ExecuteNonQuery(QueryStr);
            }

            //最後影響資料表列數
            tempdt = sqldb.ExecuteQuery("select Count(*)'rowcount' from " + TableName);
            //新增的資料列個數
            AffectedRow = int.Parse(tempdt.Rows[0]["rowcount"].ToString()) - AffectedRow;
            sqldb.Close();
            return AffectedRow;
        }
        else
        {
            // Reached when GetQueryStr returned an empty string or the test select raised a
            // SqliteException; nothing is written in that case.
            return 0;
        }
    }

    /// <summary>
    /// 1.2版會替換原本1.1的sqlite為新版，故須手動修復舊檔案的資料缺陷
    /// </summary>
    public void UpdateDBVersion()
    {
        // Runs until "ver" is set at the end; if a statement throws before that, the flag stays
        // unset and the repair runs again on the next call.
        if (PlayerPrefs.GetString("ver") != "1.2")
        {
            SqliteDatabase sqldb = new SqliteDatabase();
            sqldb.Open(sqlpath);

            //修復遊戲紀錄缺失 - 嘗試在1-1-5之後補入資料
            DataTable TempTable = sqldb.ExecuteQuery("select * from StagePlayRecord Order by rowid desc");
            // Looks only at the most recent StagePlayRecord row (highest rowid), so the table
            // needs at least one row; when it is stage 4 level 8, a stage 5 level 1 record with
            // zero stars is appended.
            if (TempTable.Rows[0]["StageNum"].ToString() == "4" && TempTable.Rows[0]["LevelNum"].ToString() == "8")
            {
                sqldb.ExecuteQuery("Insert Into StagePlayRecord(StageNum,LevelNum,StarAmt) Values(5,1,0)");
            }
            //繼續解鎖影片
            sqldb.ExecuteQuery("Update AllowAction Set AllowFlag = 'Y' Where OrderID <= 11");
            sqldb.Close();
            // Setting the flag last means the repair is recorded only after every statement above
            // has run.
            PlayerPrefs.SetString("ver", "1.2");
        }
    }

    /// <summary>
    /// 重設遊戲紀錄資料
    /// </summary>
    public void resetGame() {
        // Brings progress back to a fresh state: only the stage 1 level 1 record remains, with
        // zero stars, actions above OrderID 11 are locked again, and every gallery entry is
        // locked.
        SqliteDatabase sqldb = new SqliteDatabase();
        sqldb.Open(sqlpath);

        // A row is kept only when both numbers equal 1; every other stage or level record is
        // removed.
        sqldb.ExecuteQuery("delete from StagePlayRecord where StageNum != 1 or LevelNum != 1");
        sqldb.ExecuteQuery("update StagePlayRecord set StarAmt=0 where StageNum = 1 and LevelNum = 1");
        sqldb.ExecuteQuery("update AllowAction set AllowFlag = 'N' where OrderID > 11");
        sqldb.ExecuteQuery("update GalleryInfo set LockFlag = 'Y'");

        //考試紀錄
        sqldb.ExecuteQuery("delete from ExamScoreRecord where ExamDate > '2010-1-1'");
        // Ages go back to 100 and counters to zero; ExamUpdateScore treats a lower age as better,
        // so 100 is the starting point any first exam can beat.
        sqldb.ExecuteQuery("update ExamScoreBest set BestAgeEver=100,BestAgeYesterday=100,MaxActionAmt=0,MaxComboAmt=0,ExamTimeAmt=0,ExamDayAmt=0,ExamDayCamt=0");

        sqldb.Close();
    }

    /// <summary>
    /// 購買智商出關證
    /// </summary>
    /// <param name="extendDays"></param>
    /// <returns></returns>
    public int buyExamPass(int extendDays) {
        // Stores the purchase moment as a UTC string, which ExamStartCheck later parses to spot a
        // clock that has moved backwards.
        PlayerPrefs.SetString("examNow", DateTime.Now.ToUniversalTime().ToString());
        SqliteDatabase sqldb = new SqliteDatabase();
        sqldb.Open(sqlpath);
        DataTable tempdt = new DataTable();
        DataTable result = new DataTable();
        // Only row 0 is read and the updates below carry no WHERE clause, so ExamPassInfo is used
        // as a single-row table.
        tempdt = sqldb.ExecuteQuery("select * from ExamPassInfo");
        //未有出關證記錄
        if (tempdt.Rows[0]["EndDate"].ToString() == string.Empty) {
            // No earlier pass: validity starts now and ends extendDays later.
            result = sqldb.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() + "',EndDate='" + DateTime.Now.ToUniversalTime().AddDays(extendDays) + "'");
        }
        else {
            // EndDate was written by string concatenation of a DateTime, so parsing it back uses
            // the same current-culture format.
            DateTime Oldtime = DateTime.Parse(tempdt.Rows[0]["EndDate"].ToString());
            // A pass still running is extended from its old end, e.g. 2 days left plus extendDays
            // 7 gives 9 days; an expired one restarts from now.
            if (DateTime.Compare(Oldtime, DateTime.Now.ToUniversalTime()) > 0) {
                //舊出關證尚未過期 - 在時間基礎上疊加推遲有效時間
                result = sqldb.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() + "',EndDate='" + Oldtime.AddDays(extendDays) + "'");
            }
            else {
                //舊出關證已過期 - 重設從現在起計畫時間
                result = sqldb.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() + "',EndDate='" + DateTime.Now.ToUniversalTime().AddDays(extendDays) + "'");
            }
        }
        sqldb.Close();
        return result.Rows.Count;
    }

    /// <summary>
    /// 每次進入考試系統 - 確認效期 0不需要 正數要執行
    /// </summary>
    /// <returns></returns>
    public double ExamStartCheck() {
        //確認是否為過渡版
        if (PlayerPrefs.GetString("twm").Substring(0, 1) == "1")
            return 0;

        // Return value: 0 means no check is needed, a positive number is the minutes of pass time
        // left, and -1 means the pass is missing, expired or out of the accepted range.
        DataTable tempdt = new DataTable();
        SqliteDatabase sqldb = new SqliteDatabase();
        sqldb.Open(sqlpath);
        tempdt = sqldb.ExecuteQuery("select * from ExamPassInfo");
        //未有出關證記錄
        if (tempdt.Rows[0]["EndDate"].ToString() == string.Empty) {
            //出關證無記錄 - 不可能出現先有更改時間才有首見的狀況 - 保留判斷 - model內已作扣款設計
            if (tempdt.Rows[0]["FromDate"].ToString() == "2/29/1976") {
                // With no EndDate and FromDate holding exactly that literal, one day of validity
                // starting now is written and 0 is returned.
                sqldb.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() + "',EndDate='" + DateTime.Now.ToUniversalTime().AddDays(1) + "'");
                sqldb.Close();
                return 0;
            }
            else {
                //出關證無記錄 - 更改過時間
                sqldb.Close();
                // No EndDate but FromDate differs from the literal, so the state is treated as
                // invalid.
                return -1;
            }
        }
        //檢查有無遊戲紀錄 - 無紀錄不能檢查 - 此寫法納入無使用者更改時間的情況
        DataTable score = sqldb.ExecuteQuery("select * from ExamScoreRecord where ExamDate = " + DateTime.Now.ToString("yyyyMMdd"));
        // Without an exam record for today's local yyyyMMdd date, the pass is not checked at all.
        if (score.Rows.Count == 0) {
            sqldb.Close();
            return 0;
        }
        DateTime oldTime = DateTime.Parse(tempdt.Rows[0]["EndDate"].ToString());
        if (DateTime.Compare(oldTime, DateTime.Now.ToUniversalTime()) > 0) {
            DateTime NowTime;
            // If "examNow" was never stored, the current time is used, which sends the check to
            // the normal branch below.
            if (PlayerPrefs.GetString("examNow") == string.Empty){
                NowTime = DateTime.Now.ToUniversalTime();
            }else {
                NowTime = DateTime.Parse(PlayerPrefs.GetString("examNow"));
            }
            // A stored time later than the clock means the clock went backwards; minutes are then
            // measured from the stored time, e.g. EndDate 10:00, stored 09:00, clock 08:00 gives
            // 60, and EndDate is rewritten to 09:00.
            if (DateTime.Compare(NowTime, DateTime.Now.ToUniversalTime()) > 0) {
                //目前時間早於記錄時間
                double usedTimes = (oldTime - NowTime).TotalMinutes;
                // Only values above 0 and at most 43210 minutes are accepted; anything else
                // returns -1.
                if (usedTimes > 0 && usedTimes <= 43210) {
                    sqldb.ExecuteQuery("update ExamPassInfo set EndDate='" + DateTime.Now.ToUniversalTime().AddMinutes(usedTimes) + "'");
                    sqldb.Close();
                    PlayerPrefs.SetString("examNow", DateTime.Now.ToUniversalTime().ToString());
                    return usedTimes;
                }
                else { return -1; }
            }
            else {
                // Normal clock: the stored time is refreshed and the result is the minutes until
                // EndDate plus 1, e.g. 30.5 minutes left returns 31.5.
                PlayerPrefs.SetString("examNow", DateTime.Now.ToUniversalTime().ToString());
                sqldb.Close();
                double usedTimes = (oldTime - DateTime.Now.ToUniversalTime()).TotalMinutes + 1;
                if (usedTimes <= 43210)
                    return usedTimes;
                else {
                    return -1;
                }
            }
        }
        else {
            // EndDate already passed, so the pass has expired.
            PlayerPrefs.SetString("examNow", DateTime.Now.ToUniversalTime().ToString());
            sqldb.Close();
            return -1;
        }
    }

    /// <summary>
    /// 1.2.3版後採用動態計算分數之機制 更改計算方式
    /// </summary>
    /// <param name="ExamScore"></param>
    /// <param name="ActionAmt"></param>
    /// <param name="ComboAmt"></param>
    /// <returns></returns>
    public string[] ExamUpdateScore(float ExamScore, int ActionAmt, int ComboAmt) {
        // result[0] is the age band for this score and result[1] is "1" when a record was inserted
        // or raised, "0" when a same-day score did not beat the stored one.
        string[] result = new string[2];

        //考試日期
        int TodayExam = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
        // Dates are compared as yyyyMMdd integers; AddDays(-1) makes yesterday correct across
        // month and year ends.
        int YesterdayExam = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
        //目前最佳歷程
        DataTable TempTable = new DataTable();
        DataTable TempTable2 = new DataTable();
        SqliteDatabase sqldb = new SqliteDatabase();
        sqldb.Open(sqlpath);
        // The latest exam record is read, so ExamScoreRecord needs at least one row or Rows[0]
        // throws.
        TempTable = sqldb.ExecuteQuery("select * from ExamScoreRecord order by rowid desc");

        int LastExamDay = int.Parse(TempTable.Rows[0]["ExamDate"].ToString());
        int LastExamScore = int.Parse(TempTable.Rows[0]["ExamScore"].ToString());
        int LastExamAge = int.Parse(TempTable.Rows[0]["ExamAge"].ToString());

        TempTable = sqldb.ExecuteQuery("select * from ExamScoreBest order by rowid");

        int BestAgeEver = int.Parse(TempTable.Rows[0]["BestAgeEver"].ToString());
        int MaxActionAmt = int.Parse(TempTable.Rows[0]["MaxActionAmt"].ToString());
        int MaxComboAmt = int.Parse(TempTable.Rows[0]["MaxComboAmt"].ToString());
        int ExamDayAmt = int.Parse(TempTable.Rows[0]["ExamDayAmt"].ToString());
        int ExamDayCAmt = int.Parse(TempTable.Rows[0]["ExamDayCAmt"].ToString());

        float BonusRatio = 1f;
        TempTable2 = sqldb.ExecuteQuery("select * from StagePlayRecord order by rowid desc");
        // Stage multiplier from the latest progress record: 1 for stages 1 and 2, then 0.1 more
        // per stage up to 1.6 at stage 8, and 1 for anything else.
        switch (TempTable2.Rows[0]["StageNum"].ToString()) {
            case "1": BonusRatio = 1; break;
            case "2": BonusRatio = 1; break;
            case "3": BonusRatio = 1.1f; break;
            case "4": BonusRatio = 1.2f; break;
            case "5": BonusRatio = 1.3f; break;
            case "6": BonusRatio = 1.4f; break;
            case "7": BonusRatio = 1.5f; break;
            case "8": BonusRatio = 1.6f; break;
            default: BonusRatio = 1; break;
        }
        // Day multiplier from ExamDayAmt, capped at 1.5 from 6 days on; stage 5 (1.3) with 3 days
        // (1.2) gives 1.56, so a raw 100 becomes 156.
        switch (ExamDayAmt) {
            case 0: BonusRatio *= 1; break;
            case 1: BonusRatio *= 1; break;
            case 2: BonusRatio *= 1.1f; break;
            case 3: BonusRatio *= 1.2f; break;
            case 4: BonusRatio *= 1.3f; break;
            case 5: BonusRatio *= 1.4f; break;
            case 6: BonusRatio *= 1.5f; break;
            default: BonusRatio *= 1.5f; break;
        }
        //經第三版修正
        ExamScore = ExamScore * BonusRatio;

        // The cast drops the fraction, so 156.9 is stored and looked up as 156.
        int IntExamScore = (int)ExamScore;
        string StrExamScore = IntExamScore.ToString();

        //報名身分為
        DataTable AgeTable = sqldb.ExecuteQuery("select ScoreAge from ExamScoreAge where ScoreMin <= " + StrExamScore + " and " + StrExamScore + "<ScoreMax");

        // Picks the band where ScoreMin <= score < ScoreMax; a score outside every band leaves no
        // row and Rows[0] throws.
        string TempAge = AgeTable.Rows[0]["ScoreAge"].ToString();
        result[0] = TempAge;

        // SET clauses are collected here and run once after the date branch; ExamTimeAmt rises on
        // every call, same-day retakes included.
        string BestQuery = "update ExamScoreBest Set ExamTimeAmt=ExamTimeAmt+1";

        //檢查最佳歷程
        if (int.Parse(TempAge) < BestAgeEver) {
            // A smaller age counts as a better result, so it replaces the best only when lower.
            BestQuery += ",BestAgeEver=" + TempAge;
        }
        if (ActionAmt > MaxActionAmt) {
            BestQuery += ",MaxActionAmt=" + ActionAmt.ToString();
        }
        if (ComboAmt > MaxComboAmt) {
            BestQuery += ",MaxComboAmt=" + ComboAmt.ToString();
        }

        //檢查出關歷程
        if (LastExamDay == YesterdayExam) {
            //連續考試
            //檢查是否解鎖圖片
            if (ExamDayCAmt == 6) {
                // ExamDayCAmt still holds the count before this exam, so 6, 13 and 29 unlock
                // galleries 13, 14 and 15 on the 7th, 14th and 30th consecutive day.
                sqldb.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 13");
            }
            else if (ExamDayCAmt == 13) {
                sqldb.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 14");
            }
            else if (ExamDayCAmt == 29) {
                sqldb.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 15");
            }

            // Consecutive day: streak and total days both grow, and the previous exam's age
            // becomes yesterday's best.
            BestQuery += ",ExamDayCAmt=ExamDayCAmt+1,ExamDayAmt=ExamDayAmt+1,BestAgeYesterday=" + LastExamAge.ToString();

            string CommandString = "insert into ExamScoreRecord(ExamDate,ExamScore,ExamAge) values(" + TodayExam + "," + StrExamScore + "," + TempAge + ")";
            sqldb.ExecuteQuery(CommandString);
            result[1] = "1";
        }
        else if (LastExamDay == TodayExam) {
            //同日登入
            if (ExamScore > LastExamScore) {
                // Same day: the scaled float score is compared with the stored int, e.g. 150.7
                // beats 150 and writes 150, so a tie after truncation still rewrites the row; day
                // counters do not change.
                string CommandString = "update ExamScoreRecord set ExamScore=" + StrExamScore + ",ExamAge = " + TempAge + " where ExamDate=" + TodayExam;
                sqldb.ExecuteQuery(CommandString);
                result[1] = "1";
            }
            else {
                result[1] = "0";
            }
        }
        else {
            //非連續考試
            BestQuery += ",ExamDayCAmt=1,ExamDayAmt=ExamDayAmt+1,BestAgeYesterday=100";

            // A gap of more than one day restarts the streak at 1 and sets yesterday's best back
            // to 100.
            string CommandString = "insert into ExamScoreRecord(ExamDate,ExamScore,ExamAge) values(" + TodayExam + "," + StrExamScore + "," + TempAge + ")";
            sqldb.ExecuteQuery(CommandString);
            result[1] = "1";
        }

        sqldb.ExecuteQuery(BestQuery);
        // Gallery 16 is unlocked after any exam, whatever the branch.
        sqldb.ExecuteQuery("update GalleryInfo set LockFLag = 'N' where GalleryID = 16");
        sqldb.Close();
        return result;
    }

    /// <summary>
    /// 資料修改
    /// </summary>
    /// <param name="Query">寫入指令</param>
    /// <returns>修改的資料結果</returns>
    public DataTable DataUpdate(string Query)
    {
        // Runs any statement without filtering; the finally block closes the connection even when
        // the statement throws, and the exception still reaches the caller.
        DataTable updateMessage = new DataTable();

        SqliteDatabase sqldb = new SqliteDatabase();
        sqldb.Open(sqlpath);
        try
        {
            updateMessage = sqldb.ExecuteQuery(Query);
        }
        finally
        {
            sqldb.Close();
        }
        // An empty result, which includes any statement that returns no rows, comes back as null
        // rather than an empty table.
        if (updateMessage.Rows.Count > 0) return updateMessage;
        else return null;
    }

    /// <summary>
    /// 讀取資料表，非讀取指令回傳null
    /// </summary>
    /// <param name="Query">讀取指令</param>
    /// <returns></returns>
    public DataTable DataRead(string Query)
    {
        // The query is lowercased for the keyword check only; the original text is what gets
        // executed.
        if (TestReadQuery(Query.ToLower()))
        {
            DataTable dt = new DataTable();
            SqliteDatabase sqldb = new SqliteDatabase();

            try
            {
                sqldb.Open(sqlpath);
                dt = sqldb.ExecuteQuery(Query);
            }
            catch
            {
                // Any failure, including one in Open, returns the empty table created above, so
                // callers see an empty table on error and null only when the query was rejected.
                return dt;
            }
            finally
            {
                sqldb.Close();
            }

            return dt;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 讀取加密資料
    /// </summary>
    /// <param name="Query">讀取指令</param>
    /// <returns>解密後的資料值</returns>
    public DataTable DataReadWithDescryption(string Query)
    {
        if (TestReadQuery(Query.ToLower()))
        {
            DataTable dt = new DataTable();
            SqliteDatabase sqldb = new SqliteDatabase();
            try
            {
                sqldb.Open(sqlpath);
                dt = sqldb.ExecuteQuery(Query);
            }
            catch
            {
                return dt;
            }
            finally
            {
                sqldb.Close();
            }

            // Empty results return null; otherwise a new table with the same column names is
            // filled with every cell decrypted, and a cell that is not valid Base64 makes
            // Convert.FromBase64String throw.
            if (dt.Rows.Count > 0)
            {
                DataTable readdt = new DataTable();

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    readdt.Columns.Add(dt.Columns[i].ToString());
                }

                for (int row = 0; row < dt.Rows.Count; row++)
                {
                    string[] value = new string[readdt.Columns.Count];
                    for (int col = 0; col < readdt.Columns.Count; col++)
                    {
                        value[col] = desDecryptBase64(dt.Rows[row][readdt.Columns[col].ToString()].ToString());
                    }
                    readdt.AddRow(value);
                }
                return readdt;
            }
            else return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 透過DES加密 將字串轉為Base64編碼
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    private string desEncryptBase64(string source)
    {
        // Key and IV are both 8 bytes, the size DES requires; the provider's defaults give CBC
        // mode with PKCS7 padding, e.g. 5 UTF-8 bytes pad to one 8-byte block and encode to 12
        // Base64 characters.
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        // DES 密鑰
        byte[] key = Encoding.ASCII.GetBytes("finger01");
        // DES IV 密鑰
        byte[] iv = Encoding.ASCII.GetBytes("rockz001");
        // 轉換要加密內容
        byte[] sourceBytes = Encoding.UTF8.GetBytes(source);
        cryptoProvider.Key = key;
        cryptoProvider.IV = iv;
        string result = string.Empty;

        using (var memory = new MemoryStream())
        {
            using (var crypto = new CryptoStream(memory, cryptoProvider.CreateEncryptor(), CryptoStreamMode.Write))
            {
                crypto.Write(sourceBytes, 0, sourceBytes.Length);
                // 接續處理剩餘不足 64bits 的區塊
                crypto.FlushFinalBlock();
                // The buffer is read after FlushFinalBlock so the padded last block is part of the
                // output.
                result = Convert.ToBase64String(memory.ToArray());
            }
        }
        return result;
    }

    /// <summary>
    /// 透過DES解密
    /// </summary>
    /// <param name="encrypt"></param>
    /// <returns></returns>
    private string desDecryptBase64(string encrypt)
    {
        // Must use the same key and IV as desEncryptBase64; wrong data or padding makes
        // FlushFinalBlock throw a CryptographicException.
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        // DES 密鑰
        byte[] key = Encoding.ASCII.GetBytes("finger01");
        // DES IV 密鑰
        byte[] iv = Encoding.ASCII.GetBytes("rockz001");
        // 轉換要解密內容
        byte[] encryptBytes = Convert.FromBase64String(encrypt);
        cryptoProvider.Key = key;
        cryptoProvider.IV = iv;

        using (var memory = new MemoryStream())
        {
            using (var crypto = new CryptoStream(memory, cryptoProvider.CreateDecryptor(), CryptoStreamMode.Write))
            {
                crypto.Write(encryptBytes, 0, encryptBytes.Length);
                // 接續處理剩餘不足 64bits 的區塊
                crypto.FlushFinalBlock();
                // FlushFinalBlock has removed the padding, so the bytes decode back to the
                // original UTF-8 text.
                return Encoding.UTF8.GetString(memory.ToArray());
            }
        }
    }

    /// <summary>
    /// 取得查詢字串
    /// </summary>
    /// <param name="TableName"></param>
    /// <param name="dt"></param>
    /// <returns></returns>
    string GetQueryStr(string TableName, DataTable dt)
    {
        //表格或資料不存在
        if (dt.Columns.Count == 0 || string.IsNullOrEmpty(TableName))
        {
            Debug.Log("Table Name or column is null");
            return string.Empty;
        }

        // Columns Name and Score with table T give "select Name,Score from T"; the rows are never
        // read, only whether the statement runs.
        string DesQueryStr = "select ";
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            if (i == dt.Columns.Count - 1) DesQueryStr += dt.Columns[i].ToString();
            else DesQueryStr += dt.Columns[i].ToString() + ",";
        }
        DesQueryStr += " from " + TableName;
        return DesQueryStr;
    }

    /// <summary>
    /// 測試查詢指令的資料欄位是否可讀取
    /// </summary>
    /// <param name="Querystr"></param>
    /// <returns></returns>
    bool testColumn(string Querystr)
    {
        if (string.IsNullOrEmpty(Querystr))
        {
            Debug.Log("Querystr is Null");
            return false;
        }
        // Only SqliteException counts as failure; any other exception leaves the method after the
        // connection is closed.
        SqliteDatabase sqldb = new SqliteDatabase();
        try
        {
            sqldb.Open(sqlpath);
            sqldb.ExecuteQuery(Querystr);
        }
        catch (SqliteException ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
        finally
        {
            sqldb.Close();
        }

        return true;
    }

    /// <summary>
    /// 檢查指令是否有非法的改寫性質
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    bool TestReadQuery(string query)
    {
        bool result = true;

        // Matching is by substring on the lowercased text, so a query is rejected when any of
        // these words appears anywhere, even inside a name such as "created".
        string[] illegalQuery = new string[6] { "update", "insert", "delete", "--", "drop", "create" };

        //是否含有反查詢字串
        for (int i = 0; i < illegalQuery.Length; i++)
        {
            if (query.Contains(illegalQuery[i]))
            {
                result = false;
                break;
            }
        }
        return result;
    }
}
