/*
 * Filters a hard-coded list of twelve students with two chained LINQ Where clauses and logs the
 * first name of each match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LINQSample : MonoBehaviour
{
    /// <summary>
    /// Plain data holder for the sample list. Only ID and First are read by the query and the log.
    /// </summary>
    public class Student
    {
        public string First { get; set; }
        public string Last { get; set; }
        public int ID { get; set; }
        public List<int> Scores;
    }

    // Use this for initialization
    void Start ()
    {
        // Despite their names and comments, both values are compared against ID, not against
        // scores or names.
        int thresholdScore = 115; // 合格ID
        int nameSearchByID = 120; // 検索名前
        List<Student> students = new List<Student>()
        {
            new Student {First="Svetlana", Last="Omelchenko", ID=111, Scores= new List<int> {97, 92, 81, 60}},
            new Student {First="Claire", Last="O’Donnell", ID=112, Scores= new List<int> {75, 84, 91, 39}},
            new Student {First="Sven", Last="Mortensen", ID=113, Scores= new List<int> {88, 94, 65, 91}},
            new Student {First="Cesar", Last="Garcia", ID=114, Scores= new List<int> {97, 89, 85, 82}},
            new Student {First="Debra", Last="Garcia", ID=115, Scores= new List<int> {35, 72, 91, 70}},
            new Student {First="Fadi", Last="Fakhouri", ID=116, Scores= new List<int> {99, 86, 90, 94}},
            new Student {First="Hanying", Last="Feng", ID=117, Scores= new List<int> {93, 92, 80, 87}},
            new Student {First="Hugo", Last="Garcia", ID=118, Scores= new List<int> {92, 90, 83, 78}},
            new Student {First="Lance", Last="Tucker", ID=119, Scores= new List<int> {68, 79, 88, 92}},
            new Student {First="Terry", Last="Adams", ID=120, Scores= new List<int> {99, 82, 81, 79}},
            new Student {First="Eugene", Last="Zabokritski", ID=121, Scores= new List<int> {96, 85, 91, 60}},
            new Student {First="Michael", Last="Tucker", ID=122, Scores= new List<int> {94, 92, 91, 91} }
        };

        // The query is lazy and runs only when the foreach enumerates it. ID > 115 and ID < 120
        // keep IDs 116 to 119, so four names are logged in list order.
        var query = students
        .Where(p => p.ID > thresholdScore)
        .Where(q => q.ID < nameSearchByID);

        foreach (Student data in query)
        {
            DebugPlayMode.Log("name =" + data.First);
        }

    }

}
