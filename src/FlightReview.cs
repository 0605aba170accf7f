/*
 * Fills the pilot review panel with a percentage score and a list of feedback lines, and keeps the
 * best score in PlayerPrefs.
 */
using UnityEngine;

public class FlightReview : MonoBehaviour 
{
    public UILabel FlightReviewTitle;
    public UILabel PilotRatingTitle;
    public UILabel BlueLabelTitle;
    public UILabel PilotRatingLabel;
    public UILabel FeedbackLabel;

    public static FlightReview Instance;

    void OnEnable()
    {
        Instance = this;
    }

    /// <summary>
    /// For example, a score of 0.874 shows as 87%. Each feedback entry becomes a "- " line, wrapped
    /// in NGUI colour tags.
    /// </summary>
    public void UpdateValues(BetterList<string> Feedback, float Score = 0f)
    {
        int IntScore = Mathf.RoundToInt(Score * 100);

        if (PilotRatingLabel != null)
        {
            PilotRatingLabel.text = IntScore.ToString() + "%";
        }
        FlightReviewTitle.text = "Pilot Flight Review (Level " + 0 + ")";
        string ArrayContent = string.Empty;
        foreach (string EachString in Feedback)
        {
            ArrayContent += "- " + EachString + "\n";
        }
        FeedbackLabel.text = "[000000]" + ArrayContent + "[-]";

        // Save score.
        if (PilotRatingLabel != null)
        {
            // With a default of -1, the first score of 0 or more is always saved. The best score
            // is only kept when a rating label exists.
            int HighestScore = PlayerPrefs.GetInt("PilotRating_" + 0, -1);
            if (IntScore > HighestScore)
            {
                PlayerPrefs.SetInt("PilotRating_" + 0, IntScore);
            }
        }
    }
}
