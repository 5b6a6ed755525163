/*
 * Provides a static FileWrite method taking a file name and text, plus three log file names.
 */
using UnityEngine;

public class FileLog
{
    public static void FileWrite(string filename, string text)
    {
    }
    public static string PlayrGoalInfo = "playrGoalInfo.txt";
    public static string MasterGoal = "masterGoal.txt";
    public static string GoalActiveList = "goalActiveList.txt";

}
