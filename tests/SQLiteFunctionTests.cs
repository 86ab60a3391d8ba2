/*
 * Exercises SQLiteFunction and SQLiteFunctionNew against real SQLite save files and checks each
 * result through raw SQL run with Microsoft.Data.Sqlite. The constructor runs before every test,
 * giving it its own save folder and clearing the PlayerPrefs keys the classes read. Helpers read
 * single values, the pass end date and open file handles.
 */
using System;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;

public class SQLiteFunctionTests
{
    private static readonly string Today = DateTime.Now.ToString("yyyyMMdd");

    // Points the package at the build output and the saves at a fresh folder, as the game starts.
    public SQLiteFunctionTests()
    {
        Application.dataPath = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        // A new Guid folder per test makes the first SQLiteFunction of each test start from the
        // packaged database.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // PlayerPrefs is one static dictionary for the whole process, so these keys are reset here
        // or an earlier test's value would carry over.
        PlayerPrefs.SetString("twm", "0");
        PlayerPrefs.SetString("examNow", string.Empty);
        PlayerPrefs.SetString("ver", string.Empty);
    }

    // Runs parameterised SQL ($p0, $p1, ...) on a saved database and returns the first value.
    private static string SqlOn(string fileName, string sql, params object[] values)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Application.persistentDataPath, fileName)))
        using (SqliteCommand command = new SqliteCommand(sql, connection))
        {
            connection.Open();
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("$p" + i, values[i]);
            // Convert.ToString turns a null or DBNull result into an empty string, so statements
            // without a result also return one.
            return Convert.ToString(command.ExecuteScalar());
        }
    }

    private static string Sql(string sql, params object[] values)
    {
        return SqlOn(SQLiteFunction.FileName, sql, values);
    }

    // The handles this process holds on a saved database, once the idle pooled connections are shut.
    private static int OpenHandles(string fileName)
    {
        // Closing the idle pooled connections first leaves only handles still held open, so zero
        // means nothing keeps the file.
        SqliteConnection.ClearAllPools();
        string path = Path.Combine(Application.persistentDataPath, fileName);
        int count = 0;
        // Reads this process's descriptor links under /proc, so it works only on Linux and matches
        // only the exact absolute path.
        foreach (string fd in Directory.GetFiles("/proc/self/fd"))
            if (new FileInfo(fd).LinkTarget == path) count++;
        return count;
    }

    private static DateTime PassEnd(string fileName)
    {
        // DateTime.Parse uses the current culture, the same one the tests use when writing EndDate
        // with ToString.
        return DateTime.Parse(SqlOn(fileName, "select EndDate from ExamPassInfo"));
    }

    private static void AssertNear(DateTime expected, DateTime actual)
    {
        // Allows one minute either way for time passing between the call under test and the
        // expected value.
        Assert.InRange((actual - expected).TotalMinutes, -1, 1);
    }

    private static DataTable Rows(params string[][] values)
    {
        DataTable rows = new DataTable();
        rows.Columns.Add("FromDate");
        rows.Columns.Add("EndDate");
        foreach (string[] row in values) rows.AddRow(row);
        return rows;
    }

    [Fact]
    public void FirstStartCopiesThePackageAndLaterStartsKeepTheSave()
    {
        // The second instance must open the save the first one wrote; copying the package again
        // would bring back the old StarAmt.
        new SQLiteFunction().DataUpdate("update StagePlayRecord set StarAmt = 3");
        Assert.Equal("3", new SQLiteFunction().DataRead("select StarAmt from StagePlayRecord").Rows[0]["StarAmt"].ToString());
    }

    [Fact]
    public void EncryptedRowsAreStoredEncryptedAndReadBack()
    {
        SQLiteFunction game = new SQLiteFunction();
        Assert.Equal(2, game.InsertWithEncryption("ExamPassInfo", Rows(new[] { "a", "b" }, new[] { "c", "d" })));
        // Neither plain value is found in the file, so both were encrypted on insert.
        Assert.Equal("0", Sql("select count(*) from ExamPassInfo where FromDate in ('a', 'c')"));

        // rowid above 1 skips the row already in the table, leaving the two inserted here.
        DataTable read = game.DataReadWithDescryption("select FromDate, EndDate from ExamPassInfo where rowid > 1");
        Assert.Equal(new object[] { "a", "b", "c", "d" }, new[] { read.Rows[0]["FromDate"], read.Rows[0]["EndDate"], read.Rows[1]["FromDate"], read.Rows[1]["EndDate"] });

        DataTable unknownColumn = new DataTable();
        unknownColumn.Columns.Add("NoSuchColumn");
        unknownColumn.AddRow(new object[] { "a" });
        Assert.Equal(0, game.InsertWithEncryption("ExamPassInfo", unknownColumn));
        // A read carrying a second statement returns null, and the count of three rows afterwards
        // shows the drop never ran.
        Assert.Null(game.DataReadWithDescryption("select * from ExamPassInfo; drop table ExamPassInfo"));
        Assert.Equal("3", Sql("select count(*) from ExamPassInfo"));
    }

    [Fact]
    public void EncryptedRowsOfTheNewVersionUseItsOwnKey()
    {
        new SQLiteFunction().InsertWithEncryption("ExamPassInfo", Rows(new[] { "a", "b" }));
        SQLiteFunctionNew game = new SQLiteFunctionNew();
        Assert.Equal(1, game.InsertWithEncryption("ExamPassInfo", Rows(new[] { "a", "b" })));

        // The same plain value gives different stored text in each file, so each version uses its
        // own key.
        Assert.NotEqual(Sql("select FromDate from ExamPassInfo where rowid = 2"), SqlOn(SQLiteFunctionNew.FileName, "select FromDate from ExamPassInfo where rowid = 2"));
        Assert.Equal("a", game.DataReadWithDescryption("select FromDate from ExamPassInfo where rowid = 2").Rows[0]["FromDate"]);
    }

    [Fact]
    public void PlainReadsRefuseWritesAndUpdatesRun()
    {
        SQLiteFunction game = new SQLiteFunction();
        Assert.Empty(game.DataRead("select * from GalleryInfo where GalleryID = 99").Rows);
        // A read with an extra update is refused whole: null comes back and no LockFlag changes.
        Assert.Null(game.DataRead("select * from GalleryInfo; UPDATE GalleryInfo set LockFlag = 'N'"));
        Assert.Equal("0", Sql("select count(*) from GalleryInfo where LockFlag = 'N'"));

        Assert.Null(game.DataUpdate("update GalleryInfo set LockFlag = 'N' where GalleryID = 2"));
        Assert.Equal("N", game.DataUpdate("select LockFlag from GalleryInfo where GalleryID = 2").Rows[0]["LockFlag"]);

        new SQLiteFunctionNew().DataUpdate("update GalleryInfo set LockFlag = 'N' where GalleryID = 2");
        // After an update the new version must hold no handle on its file.
        Assert.Equal(0, OpenHandles(SQLiteFunctionNew.FileName));
    }

    [Fact]
    public void ResetGameLeavesOnlyTheStart()
    {
        SQLiteFunction game = new SQLiteFunction();
        PlayerPrefs.SetString("ver", "1.2");
        Sql("update StagePlayRecord set StarAmt = 3");
        Sql("insert into StagePlayRecord values(2, 4, 1)");
        Sql("update AllowAction set AllowFlag = 'Y'");
        game.ExamUpdateScore(500, 7, 3);

        // Reset must leave stage 1 level 1 with no stars, actions after order 11 at N, every
        // LockFlag Y, one exam record and the starting bests.
        game.resetGame();
        Assert.Equal("1 1 0", Sql("select group_concat(StageNum || ' ' || LevelNum || ' ' || StarAmt) from StagePlayRecord"));
        Assert.Equal("0", Sql("select count(*) from AllowAction where OrderID > 11 and AllowFlag != 'N'"));
        Assert.Equal("Y", Sql("select group_concat(distinct LockFlag) from GalleryInfo"));
        Assert.Equal("19760229", Sql("select group_concat(ExamDate) from ExamScoreRecord"));
        Assert.Equal("100 100 0 0 0 0 0", Sql("select BestAgeEver || ' ' || BestAgeYesterday || ' ' || MaxActionAmt || ' ' || MaxComboAmt || ' ' || ExamTimeAmt || ' ' || ExamDayAmt || ' ' || ExamDayCAmt from ExamScoreBest"));
    }

    [Fact]
    public void ExamPassStartsExtendsAndRestarts()
    {
        SQLiteFunction game = new SQLiteFunction();
        game.buyExamPass(3);
        AssertNear(DateTime.UtcNow.AddDays(3), PassEnd(SQLiteFunction.FileName));

        // A second purchase adds to the current end: 3 + 2 = 5 days from now.
        game.buyExamPass(2);
        AssertNear(DateTime.UtcNow.AddDays(5), PassEnd(SQLiteFunction.FileName));

        Sql("update ExamPassInfo set EndDate = $p0", DateTime.UtcNow.AddDays(-1).ToString());
        // Once the pass has ended, a purchase counts from now, not from the old end.
        game.buyExamPass(1);
        AssertNear(DateTime.UtcNow.AddDays(1), PassEnd(SQLiteFunction.FileName));
    }

    [Fact]
    public void ExamStartCheckFollowsThePass()
    {
        SQLiteFunction game = new SQLiteFunction();
        // With no pass, the first check returns 0 and starts a one-day pass; a second check before
        // any exam still returns 0.
        Assert.Equal(0, game.ExamStartCheck());
        AssertNear(DateTime.UtcNow.AddDays(1), PassEnd(SQLiteFunction.FileName));
        Assert.Equal(0, game.ExamStartCheck());

        game.ExamUpdateScore(100, 1, 1);
        // After an exam the check returns about 24 * 60, a day in minutes.
        Assert.InRange(game.ExamStartCheck(), 24 * 60 - 1, 24 * 60 + 1);

        Sql("update ExamPassInfo set EndDate = $p0", DateTime.UtcNow.AddMinutes(-1).ToString());
        Assert.Equal(-1, game.ExamStartCheck());
    }

    [Fact]
    public void NewVersionStartsWithATwentyMinutePass()
    {
        // The new version's first check opens a 20 minute pass instead of a day.
        Assert.Equal(0, new SQLiteFunctionNew().ExamStartCheck());
        AssertNear(DateTime.UtcNow.AddMinutes(20), PassEnd(SQLiteFunctionNew.FileName));
    }

    [Fact]
    public void ExamScoreKeepsTheDayBestsAndStreak()
    {
        SQLiteFunction game = new SQLiteFunction();
        // With a stage 3 record present, the exam of 190, 7, 3 gives age 40, stores score 209
        // under today and unlocks picture 16.
        Sql("insert into StagePlayRecord values(3, 1, 0)");
        Assert.Equal(new[] { "40", "1" }, game.ExamUpdateScore(190, 7, 3));
        Assert.Equal(Today + " 209 40", Sql("select ExamDate || ' ' || ExamScore || ' ' || ExamAge from ExamScoreRecord where rowid = 2"));
        Assert.Equal("40 7 3 1 1 1", Sql("select BestAgeEver || ' ' || MaxActionAmt || ' ' || MaxComboAmt || ' ' || ExamTimeAmt || ' ' || ExamDayAmt || ' ' || ExamDayCAmt from ExamScoreBest"));
        Assert.Equal("N", Sql("select LockFlag from GalleryInfo where GalleryID = 16"));

        // A second, lower exam the same day returns flag 0, keeps the day's 209 and only raises
        // the exam count.
        Assert.Equal(new[] { "60", "0" }, game.ExamUpdateScore(100, 1, 1));
        Assert.Equal("209", Sql("select ExamScore from ExamScoreRecord where ExamDate = $p0", Today));
        Assert.Equal("2", Sql("select ExamTimeAmt from ExamScoreBest"));
    }

    [Fact]
    public void ExamScoreOfTheNewVersionUsesItsOwnBonus()
    {
        SQLiteFunctionNew game = new SQLiteFunctionNew();
        SqlOn(SQLiteFunctionNew.FileName, "insert into StagePlayRecord values(3, 1, 0)");
        Assert.Equal(new[] { "60", "1" }, game.ExamUpdateScore(190, 7, 3));
    }

    [Fact]
    public void ExamDaysInARowUnlockPictures()
    {
        SQLiteFunction game = new SQLiteFunction();
        // Yesterday's record plus six days in a row make today the seventh: both counts reach 7,
        // BestAgeYesterday takes 60 and picture 13 unlocks beside 16.
        Sql("insert into ExamScoreRecord values($p0, 100, 60)", DateTime.Now.AddDays(-1).ToString("yyyyMMdd"));
        Sql("update ExamScoreBest set ExamDayAmt = 6, ExamDayCAmt = 6");

        game.ExamUpdateScore(100, 1, 1);
        Assert.Equal("13 16", Sql("select group_concat(GalleryID, ' ') from GalleryInfo where LockFlag = 'N'"));
        Assert.Equal("60 7 7", Sql("select BestAgeYesterday || ' ' || ExamDayAmt || ' ' || ExamDayCAmt from ExamScoreBest"));
    }

    [Fact]
    public void DatabaseVersionUpdateRunsOnce()
    {
        SQLiteFunction game = new SQLiteFunction();
        Sql("insert into StagePlayRecord values(4, 8, 2)");
        game.UpdateDBVersion();
        // The update appends stage 5 level 1 after the 4 8 record, sets the AllowFlag pattern and
        // stores version 1.2.
        Assert.Equal("5 1", Sql("select StageNum || ' ' || LevelNum from StagePlayRecord order by rowid desc limit 1"));
        Assert.Equal("Y Y Y Y N N N", Sql("select group_concat(AllowFlag, ' ') from AllowAction"));
        Assert.Equal("1.2", PlayerPrefs.GetString("ver"));

        Sql("insert into StagePlayRecord values(4, 8, 2)");
        // With ver already 1.2 the second call changes nothing, so the row just inserted stays
        // last.
        game.UpdateDBVersion();
        Assert.Equal("4 8", Sql("select StageNum || ' ' || LevelNum from StagePlayRecord order by rowid desc limit 1"));
    }
}
