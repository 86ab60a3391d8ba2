/*
 * Keeps a SQLite game database in the app's persistent data folder and wraps the queries the game
 * makes on it. The constructor copies the bundled database out of the package's assets on first
 * run. Each method then opens its own SqliteDatabase on sqlpath, runs its statements and closes
 * it. buyExamPass and ExamStartCheck share the last-seen UTC time through the PlayerPrefs key
 * "examNow". InsertWithEncryption stores cells as DES ciphertext in Base64, and
 * DataReadWithDescryption reverses this with the same key and IV.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// sqlite Function Class for Android
/// </summary>
public class SQLiteFunctionNew
{
     /// <summary>
     /// Used both as the asset name inside the package and as the file name in the persistent
     /// folder, and the sqlpath initializer reads it too.
     /// </summary>
     public static string FileName = "JJBrainJamUpdate.sqlite";
     /// <summary>
     /// Upper bound, in minutes, on the remaining pass time that ExamStartCheck will return; larger
     /// values give -1.
     /// </summary>
     private const double MAX_TIME = 43210d;
     /// <summary>
     /// The copy happens only when the persistent file is missing, so an existing database with
     /// player progress is never overwritten; the asset is read through a jar:file URL with WWW
     /// because files inside the Android package are not reachable with the File APIs.
     /// </summary>
     public SQLiteFunctionNew()
    {
        string STREAMINGASSETS = "jar:file://" + Application.dataPath + "!/assets/" + FileName;
        string PERSISTANTASSETS = Application.persistentDataPath + "/" + FileName;
        FileInfo file = new FileInfo(PERSISTANTASSETS); 
        if (!file.Exists) 
        { 
            try { 
                WWW w = new WWW(STREAMINGASSETS); 
                // Blocks the calling thread until the request finishes, since w.bytes is only
                // complete once isDone is true.
                while (!w.isDone) {} 
                File.WriteAllBytes(PERSISTANTASSETS, w.bytes); 
                this.sqlpath = PERSISTANTASSETS; 
            } catch(FileNotFoundException ex) { 
                    Console.WriteLine(ex.Message);
            }
        } 
        else 
        { 
            this.sqlpath = PERSISTANTASSETS; 
        } 
        
    }
    /// <summary>
    /// Insert With Encryption
    /// </summary>
    /// <param name="TableName">Table Name</param>
    /// <param name="dt">DataTable Data</param>
    /// <returns>Effect Row</returns>
    public int InsertWithEncryption(string TableName,DataTable dt)
    {
        // Returns 0 when the columns fail the trial select in testColumn; otherwise returns the
        // table's row count after the inserts minus the count before, e.g. 10 rows before and 13
        // after gives 3.
        int oldCount = 0;
        string s = GetQueryStr(TableName, dt);
        if (testColumn(s))
        {
            SqliteDatabase sqlDB = new SqliteDatabase();
            sqlDB.Open(sqlpath);
            // The alias 'rowcount' lets the count be read back by column name.
            DataTable dt2 = sqlDB.ExecuteQuery("select Count(*)'rowcount' from " + TableName);
            oldCount = int.Parse(dt2.Rows[0]["rowcount"].ToString());

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string InsSql = "Insert Into " + TableName + "(";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Only the last column gets no trailing comma, so columns A and B produce
                    // "Insert Into T(A,B) values('x','y');".
                    if (j == dt.Columns.Count - 1)
                    {
                        InsSql += dt.Columns[j].ToString();
                    }
                    else
                    {
                        InsSql = InsSql + dt.Columns[j].ToString() + ",";
                    }
                }
                InsSql = InsSql + ") values(";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    if (j == dt.Columns.Count - 1)
                    {
                        // Each value goes through desEncryptBase64 before quoting; Base64 output
                        // has no single quotes, so the encrypted text cannot end the SQL string
                        // early.
                        InsSql = InsSql + "'"+desEncryptBase64( dt.Rows[i][dt.Columns[j].ToString()].ToString() ) + "'";
                    }
                    else
                    {
                        InsSql = InsSql + "'" + desEncryptBase64(dt.Rows[i][dt.Columns[j].ToString()].ToString()) + "',";
                    }
                }
                InsSql = InsSql + ");";
                sqlDB.ExecuteNonQuery(InsSql);
               
            }
            dt2 = sqlDB.ExecuteQuery("select Count(*)'rowcount' from " + TableName);
            oldCount = int.Parse(dt2.Rows[0]["rowcount"].ToString()) - oldCount;
            sqlDB.Close();
            return oldCount;
        }
        else
        {
            return 0;
        }
    }
	
	
	  /// <summary>
	  /// Returns progress to its starting state: only the stage 1 level 1 record survives, with
	  /// zero stars; actions past OrderID 11 are disabled; all gallery entries are locked again;
	  /// exam records after the given date are removed; and best stats go back to age 100 and zero
	  /// counts.
	  /// </summary>
	  public void resetGame()
	  {
	   SqliteDatabase sqlDB = new SqliteDatabase();
	   sqlDB.Open(sqlpath);
	   sqlDB.ExecuteQuery("delete from StagePlayRecord where StageNum != 1 or LevelNum != 1");
	   sqlDB.ExecuteQuery("update StagePlayRecord set StarAmt=0 where StageNum = 1 and LevelNum = 1");
	   sqlDB.ExecuteQuery("update AllowAction set AllowFlag = 'N' where OrderID > 11");
	   sqlDB.ExecuteQuery("update GalleryInfo set LockFlag = 'Y'");
	   sqlDB.ExecuteQuery("delete from ExamScoreRecord where ExamDate > '2010-1-1'");
	   sqlDB.ExecuteQuery("update ExamScoreBest set BestAgeEver=100,BestAgeYesterday=100,MaxActionAmt=0,MaxComboAmt=0,ExamTimeAmt=0,ExamDayAmt=0,ExamDayCamt=0");
	   sqlDB.Close();
	   
	  }
	  
	   /// <summary>
	   /// Stores "examNow" before touching the pass. An empty EndDate starts a pass from now; an
	   /// end still in the future is pushed back by extendDays, so a pass ending in 2 days plus 7
	   /// ends in 9; an expired end restarts from now.
	   /// </summary>
	   public int buyExamPass(int extendDays)
	  {
	   PlayerPrefs.SetString("examNow",DateTime.Now.ToUniversalTime().ToString());
	   SqliteDatabase sqlDB = new SqliteDatabase();
	   sqlDB.Open(sqlpath);
	   DataTable result = new DataTable();
	   DataTable examInfo = new DataTable();
	   examInfo=sqlDB.ExecuteQuery("select * from ExamPassInfo");
	   if(examInfo.Rows[0]["EndDate"].ToString()==string.Empty)
	   {
	     // Dates are written with DateTime's default ToString and read back with DateTime.Parse,
	     // so both depend on the same current culture.
	     result=sqlDB.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() +"',EndDate='" + DateTime.Now.ToUniversalTime().AddDays(extendDays) + "'");
	   }
	   else
	   {
	    DateTime endTime = DateTime.Parse(examInfo.Rows[0]["EndDate"].ToString());
	    if(DateTime.Compare(endTime,DateTime.Now.ToUniversalTime())>0)
	    {
	       result=sqlDB.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() +"',EndDate='" + ((DateTime)endTime).AddDays(extendDays) + "'");
	    }
	    else
	    {
	       result=sqlDB.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() +"',EndDate='" + DateTime.Now.ToUniversalTime().AddDays(extendDays) + "'");
	    }
	       
	   }
	   
	   sqlDB.Close();
	   return result.Rows.Count;
	  }
	  
	 /// <summary>
	 /// Returns -1 when no exam may start and 0 when a new trial begins or no exam was recorded
	 /// today. Otherwise it returns the minutes left on the pass. Only the first ExamPassInfo row
	 /// is read.
	 /// </summary>
	 public double ExamStartCheck()
	 {
	   DataTable dt = new DataTable();
	   SqliteDatabase sqlDB = new SqliteDatabase();
	   sqlDB.Open(sqlpath);
	   dt = sqlDB.ExecuteQuery("select * from ExamPassInfo");
	   
	   if(dt.Rows[0]["EndDate"].ToString()==string.Empty)
	   {
	   
	     // Only this exact FromDate string starts the 20-minute pass; any other FromDate with an
	     // empty EndDate returns -1.
	     if(dt.Rows[0]["FromDate"].ToString()=="2/29/1976")
	     {
	      sqlDB.ExecuteQuery("update ExamPassInfo set FromDate = '" + DateTime.Now.ToUniversalTime() +"',EndDate='" + DateTime.Now.ToUniversalTime().AddMinutes(20) + "'");
	      sqlDB.Close();
	      return 0;
	     }
	     else
	     {
	      sqlDB.Close();
	      return -1;
	     }
	   }
	   else
	   {
	     DataTable result = new DataTable();
	     // ExamDate is matched as a yyyyMMdd integer built from local time, while the pass times
	     // are in UTC.
	     result=sqlDB.ExecuteQuery("select * from ExamScoreRecord where ExamDate = " + DateTime.Now.ToString("yyyyMMdd"));
	 
	     // With no record today, 0 is returned before expiry is checked.
	     if(result.Rows.Count==0)
	       {
	        sqlDB.Close();
	        return 0;
	       }
	     
	     DateTime endTime = DateTime.Parse(dt.Rows[0]["EndDate"].ToString());
	     if(DateTime.Compare(endTime,DateTime.Now.ToUniversalTime())>0)
	     {
	      DateTime lastesTime;
	      if(PlayerPrefs.GetString("examNow")==string.Empty)
	          lastesTime = DateTime.Now.ToUniversalTime();
	      else
	          lastesTime=DateTime.Parse(PlayerPrefs.GetString("examNow"));
	      // A stored "examNow" later than now means the clock went back. EndDate is then rebuilt
	      // from now so the remaining time measured from the stored moment is kept. Example: end
	      // 10:00, stored 9:50, now 9:30 gives 10 minutes, and EndDate becomes 9:40.
	      if(DateTime.Compare( (DateTime)lastesTime,DateTime.Now.ToUniversalTime())>0)
	       {
	          double totalMis = endTime.Subtract(lastesTime).TotalMinutes;
	          // The single & evaluates both sides, but the result matches &&: both bounds must
	          // hold.
	          if(totalMis>0 & totalMis<=MAX_TIME)
	            {
	             sqlDB.ExecuteQuery("update ExamPassInfo set EndDate='"+DateTime.Now.ToUniversalTime().AddMinutes(totalMis)+"'");
	             sqlDB.Close();
	             PlayerPrefs.SetString("examNow",DateTime.Now.ToUniversalTime().ToString());
	             return totalMis;
	            }
	          else
		        {
	          	  sqlDB.Close();
	          	  return -1;
	        	}
	       }
	      else
	       {
	         PlayerPrefs.SetString("examNow",DateTime.Now.ToUniversalTime().ToString());
	         sqlDB.Close();
	         // Adding one counts a partial minute; 30.5 minutes left returns 31.5.
	         double int_min = endTime.Subtract(DateTime.Now.ToUniversalTime()).TotalMinutes+1;
	         if(int_min<=MAX_TIME)
	          return int_min;
	         else
	          return -1;
	       }
	     }
	    else 
	     {
	      PlayerPrefs.SetString("examNow",DateTime.Now.ToUniversalTime().ToString());
      	  sqlDB.Close();
	      return -1;
	     }
	   }
	 }
	 
	 /// <summary>
	 /// Scales the raw score by stage and exam-day bonuses and maps it to an age through
	 /// ExamScoreAge. It updates the best stats and today's record and returns {age, "1" or "0"}.
	 /// ExamScoreRecord, ExamScoreBest, StagePlayRecord and a matching age band must each yield a
	 /// row, since Rows[0] is read without a check.
	 /// </summary>
	 public string[] ExamUpdateScore(float ExamScore,int ActionAmt,int ComboAmt)
	 {
	   string[] returnScore=new string[2]{string.Empty,string.Empty};
	   int current_date = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
	   int InsertOrUpdate;
	   int yesterday_date = int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
	   DataTable dt = new DataTable();
	   DataTable dtB = new DataTable();
	   SqliteDatabase sqlDB = new SqliteDatabase();
	   sqlDB.Open(sqlpath);
	   // Sorting by rowid descending makes Rows[0] the most recent exam.
	   dt=sqlDB.ExecuteQuery("select * from ExamScoreRecord order by rowid desc");
	   int lastExamDate = int.Parse(dt.Rows[0]["ExamDate"].ToString());
	   
	   int lastScore  = int.Parse(dt.Rows[0]["ExamScore"].ToString());
	   int lastExamAge  = int.Parse(dt.Rows[0]["ExamAge"].ToString());
	   dtB = sqlDB.ExecuteQuery("select * from ExamScoreBest order by rowid");
	   int bestAgeEver = int.Parse(dtB.Rows[0]["BestAgeEver"].ToString());
	   int score_act_best = int.Parse(dtB.Rows[0]["MaxActionAmt"].ToString());
	   int score_combo_best = int.Parse(dtB.Rows[0]["MaxComboAmt"].ToString());
	   int ExamDay = int.Parse(dtB.Rows[0]["ExamDayAmt"].ToString());
	   int ExamDayConsecutively = int.Parse(dtB.Rows[0]["ExamDayCAmt"].ToString());
	   float ExamPlus = 1.0f;
	   DataTable stageLevel = sqlDB.ExecuteQuery("select * from StagePlayRecord order by rowid desc");
	   string tStage = stageLevel.Rows[0]["StageNum"].ToString();
	   
	   // The stage comes from the newest StagePlayRecord row: stages 1 and 2 give 1.0, 3 gives
	   // 1.05, 4 gives 1.10, and any other text gives 1.30.
	   switch(tStage)
	   {
	    case "1":
	      ExamPlus=1.0f;
	      break;
	    case "2":
	      ExamPlus=1.0f;
	      break;
	    case "3":
	      ExamPlus=1.05f;
	      break;
	    case "4":
	      ExamPlus=1.10f;
	      break;
	    default:
	      ExamPlus=1.30f;
	      break;
	   }
	   
	   // This uses the total exam days, not the streak: 0 or 1 day gives 1.0, 2 to 6 days step up
	   // from 1.1 to 1.5, and more days stay at 1.5. Stage 3 with 4 days gives 1.05 × 1.3 = 1.365,
	   // so a raw 200 becomes 273.
	   switch(ExamDay)
	   {
	     case 0:
	      ExamPlus=ExamPlus*1.0f;
	      break;
	     case 1:
	      ExamPlus=ExamPlus*1.0f;
	      break;
	     case 2:
	      ExamPlus=ExamPlus*1.10f;
	      break;  
	     case 3:
	      ExamPlus=ExamPlus*1.20f;
	      break; 
	     case 4:
	      ExamPlus=ExamPlus*1.30f;
	      break; 
	     case 5:
	      ExamPlus=ExamPlus*1.40f;
	      break; 
	     case 6:
	      ExamPlus=ExamPlus*1.50f;
	      break;   
	     default:
	      ExamPlus=ExamPlus*1.50f; 
	  	  break;
	   }
	   ExamScore=ExamScore*ExamPlus;
	   // The cast drops the fraction, so 273.0 and 273.9 both become 273.
	   int iExamScore = (int)ExamScore;
	   string new_score =iExamScore.ToString();
	   // Age bands are half-open, ScoreMin ≤ score < ScoreMax; a score outside every band leaves
	   // no row for Rows[0].
	   DataTable score = sqlDB.ExecuteQuery("select ScoreAge from ExamScoreAge where ScoreMin <= "+new_score+" and "+new_score+"<ScoreMax");
	   string newExamAge = score.Rows[0]["ScoreAge"].ToString();
	   
	   returnScore[0]=newExamAge;
	   
	   string SQLString = "update ExamScoreBest Set ExamTimeAmt=ExamTimeAmt+1";
	   // A lower age counts as better, so BestAgeEver only ever moves down here.
	   if(int.Parse(newExamAge)<bestAgeEver)
	   {
	     SQLString+=",BestAgeEver="+newExamAge;
	   }
	   if(ActionAmt>score_act_best)
	   {
	     SQLString+=",MaxActionAmt="+ActionAmt.ToString();
	   }
	    if(ComboAmt>score_combo_best)
	   {
	     SQLString+=",MaxComboAmt="+ComboAmt.ToString();
	   }
	   
      // Three cases: the last exam was yesterday, so the streak continues; it was today, so the
      // record is replaced only when beaten; or it was earlier, so the streak restarts.
      if(lastExamDate==yesterday_date)
	   {
	     // The streak count is read before this run increments it, so 6, 13 and 29 unlock
	     // galleries 13, 14 and 15 on the 7th, 14th and 30th consecutive day.
	     switch(ExamDayConsecutively)
	     {
	      case 6:
	       sqlDB.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 13");
	       break;
	      case 13:
	       sqlDB.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 14");
	       break;
	      case 29:
	       sqlDB.ExecuteQuery("Update GalleryInfo set LockFLag='N' where GalleryID = 15");
	       break;
	     }
	     
	     
	     SQLString+=",ExamDayCAmt=ExamDayCAmt+1,ExamDayAmt=ExamDayAmt+1,BestAgeYesterday="+lastExamAge.ToString();
	     string UpdateExamScore = "insert into ExamScoreRecord(ExamDate,ExamScore,ExamAge) values("+current_date+","+new_score+","+newExamAge+")";
	     sqlDB.ExecuteQuery(UpdateExamScore);
	     
	     returnScore[1]="1"; //"1" score best
	   }
	  else if(lastExamDate==current_date)
	  {
	    // The scaled float is compared with the stored integer; a same-day retry changes neither
	    // day count, only ExamTimeAmt.
	    if(ExamScore>lastScore)
	     {
	      string UpdateExamScore = "update ExamScoreRecord set ExamScore="+new_score+",ExamAge = "+newExamAge+" where ExamDate="+current_date;
	      sqlDB.ExecuteQuery(UpdateExamScore);
	      
	      returnScore[1]="1";//"1" score best
	     }
	     else
	     {
	      returnScore[1]="0"; //"0" it NOT score best
	     }
	  }
	  else
	    {
	     // The streak restarts at 1, and BestAgeYesterday returns to the reset value 100.
	     SQLString+=",ExamDayCAmt=1,ExamDayAmt=ExamDayAmt+1"+",BestAgeYesterday=100";
	     string UpdateExamScore = "insert into ExamScoreRecord(ExamDate,ExamScore,ExamAge) values("+current_date+","+new_score+","+newExamAge+")";
	     sqlDB.ExecuteQuery(UpdateExamScore);
	     
	     returnScore[1]="1";
	    }
	   // SQLString always holds ExamTimeAmt+1, so every call adds one to the exam count whichever
	   // branch ran.
	   sqlDB.ExecuteQuery(SQLString);
	   // Gallery 16 is unlocked after any exam, whatever the score.
	   sqlDB.ExecuteQuery("update GalleryInfo set LockFLag = 'N' where GalleryID = 16");
	   sqlDB.Close();
	   return returnScore;	   	   
	 }
	 
	/// <summary>
	/// Runs the query unfiltered and closes the connection in finally. Zero rows returns null, so a
	/// statement that returns no rows gives null even when it succeeds.
	/// </summary>
	public DataTable DataUpdate(string Query)
	 {
	  DataTable dt = new DataTable();
	   SqliteDatabase sqlDB = new SqliteDatabase();
	   sqlDB.Open(sqlpath);
	   try
	   {
	    dt=sqlDB.ExecuteQuery(Query);
	   }
	   finally
	   {
	    sqlDB.Close();
	   }

	   if(dt.Rows.Count>0)
	   {
		return dt;
	   }
	   else
	   {
		return null;
	   }	 
	 }
	 
	/// <summary>
	/// Read Query Data 
	/// </summary>
	/// <param name="Query">SQL Query</param>
	/// <returns></returns>
    public DataTable DataRead(string Query)
    {
        // Only queries that pass the keyword filter run. An exception returns the empty table, so
        // null here means the filter rejected the query.
        if (TestReadQuery(Query.ToLower()))
        {
            DataTable dt = new DataTable();
            SqliteDatabase sqlDB = new SqliteDatabase();
            try
            {
                sqlDB.Open(sqlpath);
                dt = sqlDB.ExecuteQuery(Query);
                
            }
            catch 
            {
                 // Returning from catch still runs finally, so the connection is closed on this
                 // path too.
                 return dt;
            }
            finally
            {
                sqlDB.Close();
            }

            return dt;
        }
        else
        {
            return null;
            
        }
        
    }

    /// <summary>
    /// Read Data with Decryption
    /// </summary>
    /// <param name="Query">SQL Query</param>
    /// <returns>DataTable Set</returns>
    public DataTable DataReadWithDescryption(string  Query)
    {
        // Returns null both for rejected queries and for queries with no rows; a query exception
        // returns the empty table.
        if (TestReadQuery(Query.ToLower()))
        {
            DataTable dt = new DataTable();
            SqliteDatabase sqlDB = new SqliteDatabase();
            try
            {
                sqlDB.Open(sqlpath);
                dt = sqlDB.ExecuteQuery(Query);
                
            }
            catch 
            {
                return dt;
            }
            finally
            {
                sqlDB.Close();
            }

            if (dt.Rows.Count > 0)
            {
                DataTable dwDataTable = new DataTable();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // The copy keeps the column names and order, but every value becomes a
                    // decrypted string.
                    dwDataTable.Columns.Add(dt.Columns[i].ToString());
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string[] s = new string[dwDataTable.Columns.Count];
                    for (int j = 0; j < dwDataTable.Columns.Count; j++)
                    {
                        // Every selected column must hold desEncryptBase64 output. A plain column
                        // fails in FromBase64String or in decryption, outside the try block, so
                        // the exception reaches the caller.
                        s[j] = desDecryptBase64(dt.Rows[i][dwDataTable.Columns[j].ToString()].ToString());
                    }
                    dwDataTable.AddRow(s);
                }

                return dwDataTable;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;

        }
    }
    /// <summary>
    /// DesEncrption 
    /// </summary>
    /// <param name="source">string need to encruption</param>
    /// <returns>string</returns>
    private string desEncryptBase64(string source)
    {
        // Key and IV must match desDecryptBase64 byte for byte, or stored values can no longer be
        // read back.
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        Byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
        Byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");
        Byte[] s = Encoding.UTF8.GetBytes(source);

        DES.Key = key;
        DES.IV = iv;
        string encrypted = string.Empty;
        using (MemoryStream ms = new MemoryStream())
        {
            using (CryptoStream cs = new CryptoStream(ms, DES.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(s, 0, s.Length);
                // FlushFinalBlock writes the padded last block before ms.ToArray; 5 UTF-8 bytes
                // become one 8-byte block, or 12 Base64 characters.
                cs.FlushFinalBlock();


                encrypted = Convert.ToBase64String(ms.ToArray());
            }
        }
        return encrypted;
    }

    /// <summary>
    /// Reverses desEncryptBase64: Base64 is decoded, then the bytes are decrypted and read as
    /// UTF-8.
    /// </summary>
    private string desDecryptBase64(string encrypt)
    {
        DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
        Byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
        Byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");
        DES.Key = key;
        DES.IV = iv;
        Byte[] Buffer = Convert.FromBase64String(encrypt);
        
        using (MemoryStream ms = new MemoryStream())
        {
            using (CryptoStream cs = new CryptoStream(ms, DES.CreateDecryptor(), CryptoStreamMode.Write))
            {
                cs.Write(Buffer, 0, Buffer.Length);

                // write it to memory stream
                cs.FlushFinalBlock();


                // finally return the original string
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        

    }

    /// <summary>
    /// Get Query String by TableName and DataTable
    /// </summary>
    /// <param name="TableName">Table Name</param>
    /// <param name="dt">DataTable </param>
    /// <returns></returns>
    private string GetQueryStr(string TableName, DataTable dt)
    {
        // The empty string returned here makes testColumn return false, so InsertWithEncryption
        // inserts nothing.
        if (dt.Columns.Count == 0 || string.IsNullOrEmpty(TableName))
        {
            Debug.Log("Table Name or column is null");
            return string.Empty;
        }
        string s = "select ";
        for (int i = 0; i < dt.Columns.Count; i++)
        {
            if (i == dt.Columns.Count - 1)
            {
                s += dt.Columns[i].ToString();
            }
            else
            {
                s = s + dt.Columns[i].ToString() + ",";
            }
        }
        s = s + " from " + TableName;
        return s;
    }

    /// <summary>
    /// Test Column
    /// </summary>
    /// <param name="Querystr">query string</param>
    /// <returns>bool</returns>
    private bool testColumn(string Querystr)
    {
        // Only SqliteException is caught and turned into false; other exceptions go to the caller
        // once finally closes the connection.
        if (string.IsNullOrEmpty(Querystr))
        {
            Debug.Log("Querystr is Null");
            return false;
        }
        SqliteDatabase sqlDB = new SqliteDatabase();
        try
        {
            sqlDB.Open(sqlpath);
            sqlDB.ExecuteQuery(Querystr);
            
        }
        catch (SqliteException ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
        finally
        {
            sqlDB.Close();
        }
        return true;
    }
    
    /// <summary>
    /// Test Read Query
    /// </summary>
    /// <param name="query"> SQL Query</param>
    /// <returns>"true":isselect</returns>
    private bool TestReadQuery(string query)
    {
        // A plain substring check on the lowercased text from the callers, so any name containing
        // a listed word, such as a column "lastupdate", also rejects the query.
        bool isselect = true;
        string[] strArr ={ "update", "insert", "delete", "--", "drop", "create" };
        for (int i = 0; i < strArr.Length; i++)
        {
            if (query.Contains(strArr[i]))
            {
                isselect = false;
                break;
            }
        }
        return isselect;
    }

    /// <summary>
    /// The field initializer runs before the constructor body, so sqlpath holds this path even if
    /// the copy fails.
    /// </summary>
    private string sqlpath = Application.persistentDataPath + "/" + FileName;
}

/// <summary>
/// Sqlite Exception
/// </summary>
public class SqliteException : Exception
{
    /// <summary>
    /// Carries only a message; testColumn catches this type to treat a failed column check as
    /// false.
    /// </summary>
    public SqliteException(string message) : base(message)
    { 
    }
}
