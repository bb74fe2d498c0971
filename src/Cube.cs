/*
 * Builds the subtitles spoken after a puzzle and then returns the camera to the room.
 * RunAfterPuzzleSpeech forms a per-level term prefix, and GetPhrases reads numbered terms from the
 * I2 localization manager until one is missing. Each phrase is preprocessed. When another language
 * is active, the action tags are copied in from the source language ("ru"). Then "<br>" is turned
 * into line breaks. The camera move is handed to the subtitles as a callback, or runs at once when
 * dialogues are skipped or no phrase exists. Awake must run first, because it caches the scene
 * services, the compiled tag regex and the source language index.
 */
using System.Linq;
using UnityEngine;
using Fentalia;

public class Cube : MonoBehaviour
{
    private const string DisabledAnimation = "Cube_Disabled";
    private const string AnimationFormat = "Cube_{0}";
    private const string StateAnimation = "_State";

    private const string AfterPuzzleTemplate = "Cube/AfterPuzzle/{0}";
    private const string TemplateEnding = "/Phrase{0}";

    /// <summary>
    /// Matches a lazy run from "&lt;" to the first "&gt;" that is not directly followed by another
    /// "&lt;", so adjacent tags form one match: in "&lt;a&gt;&lt;b&gt;Hi" the first "&gt;" is
    /// followed by "&lt;", the match extends, and the result is "&lt;a&gt;&lt;b&gt;".
    /// </summary>
    private const string ActionsRegexPattern = @"<(.)*?>(?!<)";
    private const string OriginalLanguageCode = "ru";
    private const string Action = "[action]";
    private const string NewString = "<br>";
    /// <summary>
    /// "$0 " writes the whole match back with a space after it.
    /// </summary>
    private const string AfterActionSpaceReplacement = "$0 ";
    /// <summary>
    /// Two or more spaces in a row, collapsed to one in PreprocessPhrase.
    /// </summary>
    private const string MultipleSpacesRegexPattern = "( {2,})";

    private Subtitles _subtitles;
    private LevelController _levelController;
    private CameraController _cameraController;
    private DeskController _desk;
    private SettingsController _settingsController;

    private System.Text.RegularExpressions.Regex _speechEventRegex;
    private int _originalLanguageIndex;

    private void Awake()
    {
        _levelController = GameScene.Instance.LevelController;
        _cameraController = GameScene.Instance.CameraController;
        _subtitles = GameScene.Instance.UIManager.Subtitles;
        _desk = GameScene.Instance.DeskController;
        _settingsController = GameScene.Instance.SettingsController;

        _speechEventRegex = new System.Text.RegularExpressions.Regex(ActionsRegexPattern, System.Text.RegularExpressions.RegexOptions.Multiline);
        GetOriginalLanguageIndex();
    }

    private void GetOriginalLanguageIndex()
    {
        // Only the first registered language source is consulted.
        I2.Loc.LanguageSource source = I2.Loc.LocalizationManager.Sources[0];
        _originalLanguageIndex = source.GetLanguageIndexFromCode(OriginalLanguageCode);
    }

    private string[] GetPhrases(string phraseTemplate)
    {
        // For example, "Cube/AfterPuzzle/3" becomes "Cube/AfterPuzzle/3/Phrase{0}", which is then
        // formatted as ".../Phrase1", ".../Phrase2" and so on.
        phraseTemplate += TemplateEnding;

        var phrases = new System.Collections.Generic.List<string>();
        int number = 1;
        bool hasNoNext;

        // Numbering starts at 1 and stops at the first missing or empty translation, so a gap
        // (Phrase1, Phrase3) drops everything after it, and a missing Phrase1 gives an empty
        // array.
        do
        {
            var phraseKey = string.Format(phraseTemplate, number);
            var phrase = I2.Loc.LocalizationManager.GetTermTranslation(phraseKey);
            hasNoNext = string.IsNullOrEmpty(phrase);

            if (!hasNoNext)
            {
                phrase = PreprocessPhrase(phrase);

                // Only translations receive the source tags; source-language text keeps its own.
                if (I2.Loc.LocalizationManager.CurrentLanguageCode != OriginalLanguageCode)
                {
                    phrase = InsertOriginalActions(phrase, phraseKey);
                }

                // This runs after insertion, so "<br>" tags brought in from the source text also
                // become newlines.
                phrase = PostprocessPhrase(phrase);

                phrases.Add(phrase);
            }

            number++;
        }
        while (!hasNoNext);

        return phrases.ToArray();
    }

    private string PreprocessPhrase(string phrase)
    {
        // Line breaks must come only from "<br>" tags. After this, each tag group gets a space
        // after it and runs of spaces collapse: "<a> Hi" becomes "<a>  Hi" and then "<a> Hi".
        phrase = phrase.Replace("\n", string.Empty);
        phrase = System.Text.RegularExpressions.Regex.Replace(phrase, ActionsRegexPattern, AfterActionSpaceReplacement);
        phrase = System.Text.RegularExpressions.Regex.Replace(phrase, MultipleSpacesRegexPattern, " ");
        return phrase;
    }

    private string InsertOriginalActions(string phrase, string phraseKey)
    {
        var termData = I2.Loc.LocalizationManager.GetTermData(phraseKey);
        var phraseOriginal = termData.GetTranslation(_originalLanguageIndex);
        // The "." in the pattern does not match a newline, so a tag split across lines would not
        // be found without this step.
        phraseOriginal = phraseOriginal.Replace("\n", string.Empty);

        // Tags are used in source order; placeholders beyond the source's tags are dropped.
        var speechEvents = _speechEventRegex.Matches(phraseOriginal).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();

        int actionNumber = 0;
        // actionNumber pairs the n-th "[action]", counted left to right, with the n-th tag group
        // of the source text. For example, source "<a>Hi <b>there" fills the first placeholder
        // with "<a>" and the second with "<b>".
        while (phrase.Contains(Action))
        {
            phrase = Fentalia.StringTools.ReplaceFirst(phrase, Action, actionNumber < speechEvents.Length ? speechEvents[actionNumber] : string.Empty);
            actionNumber++;
        }

        return phrase;
    }

    private string PostprocessPhrase(string phrase)
    {
        // "<br> " is first reduced to "<br>" so that the space PreprocessPhrase added after the
        // tag does not begin the next line; then each "<br>" becomes a newline.
        phrase = phrase.Replace("<br> ", NewString);
        phrase = phrase.Replace(NewString, "\n");
        return phrase;
    }

    public void RunAfterPuzzleSpeech()
    {
        // Skipping dialogues still moves the camera, so the room view is reached either way.
        if (_settingsController.SkipAllDialogues)
        {
            MoveCameraToRoom();
            return;
        }

        var phraseTemplate = string.Format(AfterPuzzleTemplate, _levelController.CurrentLevel.Number);
        string[] phrases = GetPhrases(phraseTemplate);

        if (phrases.Length > 0)
        {
            // MoveCameraToRoom is passed to the subtitles rather than called here.
            _subtitles.RunSubtitles(phrases, false, MoveCameraToRoom);
        }
        else
        {
            MoveCameraToRoom();
        }
    }

    private void MoveCameraToRoom()
    {
        _cameraController.MoveTo(CameraPoint.Room, false);
    }
}
