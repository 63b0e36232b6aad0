/*
 * Turns the server's LoginQuiz JSON into the player's help-item counts, the quiz settings, the
 * normal and climax question lists, and reward lists keyed by correct-answer count. json2Data
 * fills each part only when its JSON section is present, so any public field can stay null and
 * callers must check before use. Question and hint text go through ConvertQuizText, while answers
 * and the help title get only the Unicode conversion. Each question class builds four AnswerInfo
 * entries in which the first answer is the correct one, and it can shuffle them. GetTextureList
 * reads the parsed questions and reward cards, so it returns useful paths only after json2Data has
 * run.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ウィザメン向けログインクイズデータ.
/// </summary>
public class WizQuizData : AbstractData
{
    /// <summary>
    /// ユーザ能力情報.
    /// </summary>
    public UserAbility userAbility;

    /// <summary>
    /// クイズ情報.
    /// </summary>
    public QuizInfo quizInfo;

    /// <summary>
    /// 通常クイズ.
    /// </summary>
    public NormalQuiz[] normalQuiz;

    /// <summary>
    /// クライマックスクイズ
    /// </summary>
    public ClimaxQuiz[] climaxQuiz;

    /// <summary>
    /// 正解報酬
    /// </summary>
    public CorrectRewards[] correctRewards;

    /// <summary>
    /// 変換処理.
    /// </summary>
    /// <param name="jsonObject">JSON形式のデータ.</param>
    public override void json2Data(JSONObject jsonObject)
    {
        // With no LoginQuiz key the method returns before assigning anything, so a fresh instance
        // keeps all five fields null.
        JSONObject loginQuiz = jsonObject.GetField("LoginQuiz");
        if (loginQuiz == null)
        {
            return;
        }

        JSONObject userAbility = loginQuiz.GetField("UserAbility");
        if (userAbility != null)
        {
            this.userAbility = new UserAbility();
            // Each missing count falls back to 0, so an absent UserAbility key reads the same as
            // the player holding none of that item.
            this.userAbility.fifty = getJsonIntField(userAbility, "fifty", 0);
            this.userAbility.pass = getJsonIntField(userAbility, "pass", 0);
            this.userAbility.hint = getJsonIntField(userAbility, "hint", 0);
            this.userAbility.long_ = getJsonIntField(userAbility, "long", 0);
            this.userAbility.audience = getJsonIntField(userAbility, "audience", 0);
        }

        JSONObject quizInfo = loginQuiz.GetField("QuizInfo");
        if (quizInfo != null)
        {
            this.quizInfo = new QuizInfo();
            this.quizInfo.normalQuizAnswer = getJsonIntField(quizInfo, "normalQuizAnswer", 0);
            this.quizInfo.climaxQuizAnswer = getJsonIntField(quizInfo, "climaxQuizAnswer", 0);
            this.quizInfo.totalCorrectCnt = getJsonIntField(quizInfo, "totalCorrectCnt", 0);
            this.quizInfo.abilityAnswerLongTime = getJsonFloatField(quizInfo, "abilityAnswerLongTime", 0.0f);
            // The URL is stored as received, while the title beside it is passed through the
            // Unicode conversion.
            this.quizInfo.helpUrl = getJsonStrField(quizInfo, "helpUrl");
            this.quizInfo.helpTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(quizInfo, "helpTitle"));
            this.quizInfo.wholeQuizTime = getJsonFloatField(quizInfo, "wholeQuizTime", 0.0f);
            this.quizInfo.removeEffectTime = getJsonFloatField(quizInfo, "removeEffectTime", 0.0f);
            this.quizInfo.isCanRetire = getJsonIntField(quizInfo, "isCanRetire", 0);
            this.quizInfo.isCanIncorrectReward = getJsonIntField(quizInfo, "isCanIncorrectReward", 0);
            this.quizInfo.isClimaxHelp = getJsonIntField(quizInfo, "isClimaxHelp", 0);
        }

        JSONObject normalQuiz = loginQuiz.GetField("NormalQuiz");
        // The array is sized from the JSON list count, so an empty list gives a zero-length array;
        // the field stays null only when the section is absent or has no list.
        if ((normalQuiz != null) && (normalQuiz.list != null))
        {
            this.normalQuiz = new NormalQuiz[normalQuiz.list.Count];
            for (int i = 0; i < normalQuiz.list.Count; ++i)
            {
                // Elements are cast straight to JSONObject and read by key; a missing id becomes
                // 0.
                JSONObject normalInfo = (JSONObject)normalQuiz.list[i];
                this.normalQuiz[i] = new NormalQuiz();
                this.normalQuiz[i].id = getJsonIntField(normalInfo, "id", 0);
                this.normalQuiz[i].img = getJsonStrField(normalInfo, "img");
                // Only quizText and hintText go through ConvertQuizText, so "@@" becomes a line
                // break there but not in the answers.
                this.normalQuiz[i].quizText = ConvertQuizText(getJsonStrField(normalInfo, "quizText"));
                this.normalQuiz[i].answer1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(normalInfo, "answer1"));
                this.normalQuiz[i].answer2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(normalInfo, "answer2"));
                this.normalQuiz[i].answer3 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(normalInfo, "answer3"));
                this.normalQuiz[i].answer4 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(normalInfo, "answer4"));
                this.normalQuiz[i].hintText = ConvertQuizText(getJsonStrField(normalInfo, "hintText"));
                // Ratios are kept as raw strings; IsRatioValid and ToAnswerInfoList read them as
                // they are.
                this.normalQuiz[i].answer1ratio = getJsonStrField(normalInfo, "answer1ratio");
                this.normalQuiz[i].answer2ratio = getJsonStrField(normalInfo, "answer2ratio");
                this.normalQuiz[i].answer3ratio = getJsonStrField(normalInfo, "answer3ratio");
                this.normalQuiz[i].answer4ratio = getJsonStrField(normalInfo, "answer4ratio");
            }
        }

        // Climax questions use the same field layout and conversions as normal questions.
        JSONObject climaxQuiz = loginQuiz.GetField("ClimaxQuiz");
        if ((climaxQuiz != null) && (climaxQuiz.list != null))
        {
            this.climaxQuiz = new ClimaxQuiz[climaxQuiz.list.Count];
            for (int i = 0; i < climaxQuiz.list.Count; ++i)
            {
                JSONObject climaxInfo = (JSONObject)climaxQuiz.list[i];
                this.climaxQuiz[i] = new ClimaxQuiz();
                this.climaxQuiz[i].id = getJsonIntField(climaxInfo, "id", 0);
                this.climaxQuiz[i].img = getJsonStrField(climaxInfo, "img");
                this.climaxQuiz[i].quizText = ConvertQuizText(getJsonStrField(climaxInfo, "quizText"));
                this.climaxQuiz[i].answer1 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(climaxInfo, "answer1"));
                this.climaxQuiz[i].answer2 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(climaxInfo, "answer2"));
                this.climaxQuiz[i].answer3 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(climaxInfo, "answer3"));
                this.climaxQuiz[i].answer4 = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(climaxInfo, "answer4"));
                this.climaxQuiz[i].hintText = ConvertQuizText(getJsonStrField(climaxInfo, "hintText"));
                this.climaxQuiz[i].answer1ratio = getJsonStrField(climaxInfo, "answer1ratio");
                this.climaxQuiz[i].answer2ratio = getJsonStrField(climaxInfo, "answer2ratio");
                this.climaxQuiz[i].answer3ratio = getJsonStrField(climaxInfo, "answer3ratio");
                this.climaxQuiz[i].answer4ratio = getJsonStrField(climaxInfo, "answer4ratio");
            }
        }

        JSONObject correctRewards = loginQuiz.GetField("CorrectRewards");
        // CorrectRewards is read as a JSON object whose keys are correct counts; keys[i] and
        // list[i] are paired by position.
        if ((correctRewards != null) && (correctRewards.keys != null))
        {
            this.correctRewards = new CorrectRewards[correctRewards.keys.Count];
            for (int i = 0; i < correctRewards.keys.Count; ++i)
            {
                string key = (string)correctRewards.keys[i];
                JSONObject correctReward = (JSONObject)correctRewards.list[i];
                this.correctRewards[i] = new CorrectRewards();
                // TryParse sets correctCount to 0 when the key is not an integer, e.g. key "3"
                // gives 3 and key "x" gives 0.
                int.TryParse(key, out this.correctRewards[i].correctCount);

                // If an entry is not a list, rewards stays null for that count; GetTextureList
                // skips such entries.
                if ((correctReward != null) && (correctReward.list != null))
                {
                    this.correctRewards[i].rewards = new Reward[correctReward.list.Count];
                    for (int j = 0; j < correctReward.list.Count; ++j)
                    {
                        JSONObject rewardObj = (JSONObject)correctReward.list[j];
                        this.correctRewards[i].rewards[j] = new Reward();
                        this.correctRewards[i].rewards[j].type = getJsonIntField(rewardObj, "type", 0);
                        this.correctRewards[i].rewards[j].plus = getJsonIntField(rewardObj, "plus", 0);
                        this.correctRewards[i].rewards[j].typeValue = getJsonIntField(rewardObj, "typeValue", 0).ToString();
                        this.correctRewards[i].rewards[j].typeValue = getJsonStrField(rewardObj, "typeValue");
                        
                        // When the string read comes back null or empty, the raw typeValue is
                        // checked for a JSON number; the int cast truncates, so 5 becomes "5" and
                        // 2.9 would become "2".
                        if (string.IsNullOrEmpty(this.correctRewards[i].rewards[j].typeValue) == true)
                        {
                        	// typeValue が数値で上がってくることもあるため
                            JSONObject typeValueObj = rewardObj.GetField("typeValue");
                            if ((typeValueObj != null) && (typeValueObj.type == JSONObject.Type.NUMBER))
                            {
                        		int p_num = (int)typeValueObj.n;
                                this.correctRewards[i].rewards[j].typeValue = p_num.ToString();
                            }
                        }
                        
                        // The card is optional; rewards without one keep card null.
                        JSONObject cardInfo = rewardObj.GetField("card");
                        if (cardInfo != null)
                        {
                            this.correctRewards[i].rewards[j].card = new CardData();
                            this.correctRewards[i].rewards[j].card.json2CardData(cardInfo);
                            // This runs after json2CardData, so the card's plusStatus always ends
                            // up equal to the reward's plus, whatever the card JSON held.
                            this.correctRewards[i].rewards[j].card.plusStatus = this.correctRewards[i].rewards[j].plus;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 情報をﾊﾟｰｽ.
    /// </summary>
    /// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
    public override bool validateData()
    {
        // Always passes, so missing or partial sections are never rejected here.
        return true;
    }

    public string ConvertQuizText(string text)
    {
        // Example: "Line1@@Line2" becomes "Line1\nLine2" after the Unicode conversion.
        return convertJSONUnicode2UTF8WithoutEncoding(text).Replace("@@", "\n");
    }

    public List<string> GetTextureList()
    {
        // Paths are added in order: normal question images, then climax question images, then
        // reward card small images.
        List<string> path_list = new List<string>();

        if (this.normalQuiz != null) {
            foreach (NormalQuiz q in this.normalQuiz) {
                // Every question adds a path with no check on img, unlike the card images below,
                // which skip empty names.
                string path = PathManager.GetInstance().GetImagePath(q.img, PathManager.ImageHeader.WIZ_QUIZ);
                path_list.Add(path);
            }
        }

        if (this.climaxQuiz != null) {
            foreach (ClimaxQuiz q in this.climaxQuiz) {
                string path = PathManager.GetInstance().GetImagePath(q.img, PathManager.ImageHeader.WIZ_QUIZ);
                path_list.Add(path);
            }
        }

        if (this.correctRewards != null) {
            foreach (CorrectRewards correct in this.correctRewards) {
                // Count entries whose JSON was not a list have null rewards and contribute
                // nothing.
                if (correct.rewards == null) {
                    continue;
                }
                foreach (Reward reward in correct.rewards) {
                    if (reward.card != null) {
                        // Only the card's small image is collected; cards with no small image name
                        // add no path.
                        string fileName = reward.card.smallImg;
                        if (!string.IsNullOrEmpty(fileName)) {
                            string path = Cards.GetImagePath(fileName);
                            path_list.Add(path);
                        }
                    }
                }
            }
        }

        return path_list;
    }

    /// <summary>
    /// ユーザ能力情報.
    /// </summary>
    public class UserAbility
    {
        /// <summary>50:50所持数.</summary>
        public int fifty;
        /// <summary>パス所持数.</summary>
        public int pass;
        /// <summary>ヒント所持数.</summary>
        public int hint;
        /// <summary>制限時間延長所持数.</summary>
        public int long_;
        /// <summary>オーディエンス.</summary>
        public int audience;
    }

    /// <summary>
    /// クイズ情報.
    /// </summary>
    public class QuizInfo
    {
        /// <summary>
        /// Values are stored exactly as read from QuizInfo, with numeric keys defaulting to 0 and
        /// the is* flags kept as ints.
        /// </summary>
        public int normalQuizAnswer;
        public int climaxQuizAnswer;
        public int totalCorrectCnt;
        public float abilityAnswerLongTime;
        public string helpUrl;
        public string helpTitle;
        public float wholeQuizTime;
        public float removeEffectTime;
        public int isCanRetire;
        public int isCanIncorrectReward;
        public int isClimaxHelp;
    }

    /// <summary>
    /// 通常クイズ.
    /// </summary>
    public class NormalQuiz
    {
        public int id;
        public string img;
        public string quizText;
        public string answer1;
        public string answer2;
        public string answer3;
        public string answer4;
        public string hintText;
        public string answer1ratio;
        public string answer2ratio;
        public string answer3ratio;
        public string answer4ratio;

        public bool IsHintValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.hintText);
            }
        }

        /// <summary>
        /// Only answer1ratio is checked, so this can be true while the other three ratios are
        /// empty.
        /// </summary>
        public bool IsRatioValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.answer1ratio);
            }
        }

        public LoginQuizData.AnswerInfo[] ToAnswerInfoList(bool isShuffle)
        {
            // The two arrays line up by position, so answerN pairs with answerNratio at index N-1.
            string[] texts = new string[] { answer1, answer2, answer3, answer4 };
            string[] ratios = new string[] { answer1ratio, answer2ratio, answer3ratio, answer4ratio };

            LoginQuizData.AnswerInfo[] answerInfos = new LoginQuizData.AnswerInfo[texts.Length];

            for (int i = 0; i < answerInfos.Length; i++)
            {
                answerInfos[i] = new LoginQuizData.AnswerInfo();
                answerInfos[i].text = texts[i];
                // The first answer is always marked correct; after shuffling, callers must use
                // isCorrect or index, not array position.
                answerInfos[i].isCorrect = (i == 0);
                answerInfos[i].index = i;
                // A missing ratio becomes an empty string, so consumers never see null here.
                answerInfos[i].ratio = ratios[i] ?? string.Empty;
                // The int overload of Random.Range excludes the maximum, so order is 0 to 99; it
                // is drawn even when isShuffle is false.
                answerInfos[i].order = UnityEngine.Random.Range(0, 100);
            }

            if (isShuffle)
            {
                // Sorts by ascending order value; subtraction cannot overflow in 0 to 99, and
                // Array.Sort is not stable, so tied entries can land either way. Example: orders
                // 42, 7, 88, 7 put both 7s first, then 42, then 88.
                System.Array.Sort(answerInfos, (a, b) =>
                {
                    return a.order - b.order;
                });
            }

            return answerInfos;
        }
    }

    /// <summary>
    /// クライマックスクイズ
    /// </summary>
    public class ClimaxQuiz
    {
        public int id;
        public string img;
        public string quizText;
        public string answer1;
        public string answer2;
        public string answer3;
        public string answer4;
        public string hintText;
        public string answer1ratio;
        public string answer2ratio;
        public string answer3ratio;
        public string answer4ratio;

        public bool IsHintValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.hintText);
            }
        }

        public bool IsRatioValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.answer1ratio);
            }
        }

        /// <summary>
        /// Same logic as NormalQuiz.ToAnswerInfoList; a change to one should be made in both.
        /// </summary>
        public LoginQuizData.AnswerInfo[] ToAnswerInfoList(bool isShuffle)
        {
            string[] texts = new string[] { answer1, answer2, answer3, answer4 };
            string[] ratios = new string[] { answer1ratio, answer2ratio, answer3ratio, answer4ratio };

            LoginQuizData.AnswerInfo[] answerInfos = new LoginQuizData.AnswerInfo[texts.Length];

            for (int i = 0; i < answerInfos.Length; i++)
            {
                answerInfos[i] = new LoginQuizData.AnswerInfo();
                answerInfos[i].text = texts[i];
                answerInfos[i].isCorrect = (i == 0);
                answerInfos[i].index = i;
                answerInfos[i].ratio = ratios[i] ?? string.Empty;
                answerInfos[i].order = UnityEngine.Random.Range(0, 100);
            }

            if (isShuffle)
            {
                System.Array.Sort(answerInfos, (a, b) =>
                {
                    return a.order - b.order;
                });
            }

            return answerInfos;
        }
    }

    /// <summary>
    /// 報酬.
    /// </summary>
    public class Reward
    {
        /// <summary>報酬ID.</summary>
        public long id;
        /// <summary>報酬種類.</summary>
        public int type;
        /// <summary>報酬種類.</summary>
        public string typeValue;
        /// <summary>プラス分.</summary>
        public int plus;
        /// <summary>カードデータ.</summary>
        public CardData card;
    }

    /// <summary>
    /// 正解報酬.
    /// </summary>
    public class CorrectRewards
    {
        /// <summary>
        /// Parsed from the CorrectRewards object key, defaulting to 0; rewards is null when that
        /// key's value was not a list.
        /// </summary>
        public int correctCount;
        public Reward[] rewards;
    }
}
