/*
 * Turns animation events into sound effects and a UI refresh. SEPlay maps fixed numbers to
 * SoundManager effects, and UiOpen forwards to CardsMov_Evol. OnRecvValueString splits a
 * '|'-separated string and routes each piece by its prefix: "SE" pieces go to EventFuncPlaySE,
 * which plays an enum effect, and "USE" pieces go to EventFuncPlayUniqueSE, which loads a numbered
 * clip from GameManager's resource holder. Both handlers read the id from the second '-'-separated
 * field.
 */
using UnityEngine;

/// <summary>
/// カードの合成演出中のジオメトリからサウンドによるイベントを飛ばすためのクラス。
/// 現行は主にstringからの分岐で動かしています。
/// （スタジオで用意をする際に、テーブルを参照できない状況のため）。
/// </summary>
public class CardMixMovSounds : MonoBehaviour
{
    /// <summary>
    /// ジオメトリから演出イベントを流すための仮関数。
    /// 現地実装では、enumによる分岐に以降しない限り、
    /// GUIバインディングになることはないものと思われます。
    /// </summary>
    /// <param name="in_param"></param>
	public void SEPlay(int in_param)
	{
		// Only 3 through 11 play a sound; 1, 2 and any other value fall through silently.
		if (in_param == 1)
		{
			// 進化（オリジナルカード用演出）
		}
		else if (in_param == 2)
		{
			// 進化「極」における演出素材カードでのアタック演出
		}
		else if (in_param == 3)
		{
			// ミックス用。赤いアタック
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Summon);
		}
		else if (in_param == 4)
		{
			// ミックス用。黄色いアタック
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Good);
		}
		else if (in_param == 5)
		{
			// ミックス用。青いアタック
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_T);
		}
		else if (in_param == 6)
		{
			// ミックス用。緑いアタック
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Em_Atk_F);
		}
		else if (in_param == 7)
		{
			// 水属性 進化「器」時の配置演出
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_W);
		}
		else if (in_param == 8)
		{
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_T_Small);
		}

		else if (in_param == 9)
		{
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Thunder);
		}
        else if (in_param == 10)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_T_Sp);
        }
        else if (in_param == 11)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GachaThunder);
        }
    }

    /// <summary>
    /// 演出の途中で中の画像と選択画面のUIを同期する。
    /// UIは合成と差し替え毎に情報を更新する必要があり、
    /// 中の画像とポップテキストの更新タイミングを合わせるために
    /// UI含めて初期化し直す為に使用するイベント
    /// </summary>
    public void UiOpen()
    {
        // Hands the refresh straight to the CardsMov_Evol singleton; this class keeps no state of
        // its own.
        EL_Singleton<CardsMov_Evol>.GetInstance().UiOpen();
    }

    //noneuiから渡される文字列を判断してSEを再生させるメソッド
    void OnRecvValueString(string value)
    {
       
        if (string.IsNullOrEmpty(value))
        {
            // value is empty
            return;
        }

        // valueは|で区切られた複数の文字列が入っていることがあるため、分割する
        char separator = '|';
        string[] lines = value.Split(separator);

        foreach (string line in lines)
        {
            // Index 0 means the piece starts with the prefix; "USE-12" has "SE" at index 1, so it
            // misses this branch and reaches the next one.
            if (line.IndexOf("SE") == 0)
            {
                EventFuncPlaySE(line);
            }
            else if (line.IndexOf("USE") == 0)
            {
                EventFuncPlayUniqueSE(line);
            }
        }
    }

    /// <summary>
    /// UnitySE再生処理
    /// </summary>
    void EventFuncPlaySE(string scriptText)
    {
        // タグ文章を切り分けてデータを取り出す
        string[] splits = scriptText.Split('-');
        // A bare "SE" tag has only one field and is ignored.
        if (splits.Length < 2)
        {
            // タグに再生情報がない場合は何もしない
            return;
        }

        // ID変換
        SoundManager.SE se = (SoundManager.SE)int.Parse(splits[1]);

        // 存在チェック
        if (se < 0 || SoundManager.SE.SE_END <= se)
        {
            // Ids below zero or at or past SE_END are dropped; a non-numeric id has already made
            // int.Parse throw before this check.
            return;
        }

        // スクリプトから値を取り出す
        if (splits.Length > 3)
        {
            // SEの個別の音量指定があります
            int volume = -1;
            // Four or more fields, e.g. "SE-12-999-1": field 2 is the volume, where 999 leaves it
            // at -1, and field 3 above 0 blocks replay while this effect is already playing;
            // "SE-12-80-0" plays at 80 even while it is playing.
            int param = int.Parse(splits[2]);
            if (param != 999)
            {
                volume = param;
            }

            // 多重再生フラグ確認
            bool isPlay = true;
            param = int.Parse(splits[3]);
            if (param > 0)
            {
                if (EL_Singleton<SoundManager>.I.IsPlayingSE(se))
                {
                    // 既に再生中
                    isPlay = false;
                }
            }

            // 音量指定もあります
            if (isPlay)
            {
                EL_Singleton<SoundManager>.I.PlaySE(se, volume, true, false, false, OneShotSE.SE_TYPE.NORMAL);
            }
        }
        else if (splits.Length < 3)
        {
            // 音量指定なし
            // 再生中ではなかったら再生する
            if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se) == false)
            {
                // Exactly two fields, e.g. "SE-12": played without a volume, and only when not
                // already playing.
                EL_Singleton<SoundManager>.GetInstance().PlaySE(se);
            }
        }
        else
        {
            // SEに音量指定がある
            int volume = int.Parse(splits[2]);

            // 再生中ではなかったら再生する
            if (EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se) == false)
            {
                // Exactly three fields, e.g. "SE-12-80": played at volume 80, again only when not
                // already playing.
                EL_Singleton<SoundManager>.GetInstance().PlaySE(se, volume);
            }
        }
    }

    /// <summary>
    /// ユニークAudioClip再生処理
    /// </summary>
    void EventFuncPlayUniqueSE(string scriptText)
    {
        // タグ文章を切り分けてデータを取り出す
        string[] splits = scriptText.Split('-');

        if (splits.Length < 2)
        {
            // タグに再生情報がない場合は何もしない
            return;
        }

        // ID変換
        int id = int.Parse(splits[1]);

        // Zero or negative ids are ignored.
        if (id <= 0)
        {
            return;
        }

        // Pads the id to four digits: 7 becomes "RSE_0007", while 12345 stays "RSE_12345".
        string name = string.Format("RSE_{0,0:D4}", id);

        AudioClip se = null;

        // GameHolderから取得
        if (se == null)
        {
            // The clip is looked up by that name in GameManager's ResourceHolderSe; a missing
            // holder or name ends the call with no sound.
            ResourceHolder rh = EL_Singleton<GameManager>.GetInstance().ResourceHolderSe;
            if (rh == null)
            {
                // ここには、来ない
                return;
            }

            // 登録されているかを検索する
            if (!rh.IsContains(name))
            {
                // なかった
                return;

            }

            se = (AudioClip)rh.Load(name);
        }

        // 音源再生
        if (se != null)
        {
            // Unlike EventFuncPlaySE, this path makes no already-playing check before playing the
            // clip.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(se, false, false, OneShotSE.SE_TYPE.NORMAL);

        }
    }
}
