/*
 * Drives the genre-panel side of a quiz turn: attribute shuffles that give each panel a colour
 * combination, a flash whose completion repaints and drops the panels, seeded picking of answer
 * buttons to remove, and rolling and applying special-panel data. ChangeQuizAttrFlash scales a
 * flasher in, and iTween then calls OnFlashed by name. OnFlashed repaints the eligible panels, and
 * the first panel's drop tween leads to RequestInvokeCharSpecialPanel. PrepareSpecialPanelProcess
 * copies the results in m_spPanelResultList into each QuizData and sets
 * m_isEnableSpecialPanelEffect, which RequestInvokeCharSpecialPanel reads and
 * ResetSpecialPanelDataList clears. Many Process* handlers run turn-end buffs and clear the
 * processing-buff flag once their delay or callback finishes, and the menu and shuffle handlers
 * save the current state in state_backup before switching.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// クイズマネージャ
/// 役割: 1ターンの流れを管理する
public partial class QuizManager : EL_Singleton<QuizManager> {

    /// 属性変化Flash
    private void ChangeQuizAttrFlash() {
        // Spawns a fresh flasher prefab; the field keeps the reference so the completion handler
        // can destroy it once the tween ends.
        flasher = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_Flasher"));
        flasher.transform.parent = AnswerWindow.transform;
        // Parented to the answer window at local z -100 so it draws in front, with scale starting
        // at zero so the tween grows it from nothing.
        flasher.transform.localPosition = new Vector3(0, 0, -100);
        flasher.transform.localScale = new Vector3(0, 0, 0);
        // Grows the flasher to (5,3,1) over 0.1 s, then iTween calls OnFlashed by name on this
        // object's GameObject, so the string must match that method's name exactly.
        iTween.ScaleTo(flasher.gameObject, iTween.Hash(
            "scale",new Vector3(5,3,1),
            "islocal",true,
            "time",0.1d,
            "oncomplete","OnFlashed",
            "oncompletetarget", gameObject,
            "absoluteapply",true,
            "absolutecomplete",true
            ));
    }

    /// 属性変化Flash
    private void ChangeQuizAttrFlashNoRotate() {
        flasher = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_Flasher"));
        flasher.transform.parent = AnswerWindow.transform;
        flasher.transform.localPosition = new Vector3(0, 0, -100);
        flasher.transform.localScale = new Vector3(0, 0, 0);
        // Same flash as ChangeQuizAttrFlash, but completion goes to OnFlashedNoRotate, which only
        // removes the flasher and leaves the panels as they are.
        iTween.ScaleTo(flasher.gameObject, iTween.Hash(
            "scale",new Vector3(5,3,1),
            "islocal",true,
            "time",0.1d,
            "oncomplete","OnFlashedNoRotate",
            "oncompletetarget", gameObject,
            "absoluteapply",true,
            "absolutecomplete",true
            ));
    }
	
	/// <summary>
	/// Tests for the Dark or Light bit. Negative values are rejected first because a negative int
	/// has its high bits set, so -1 for example would match either mask.
	/// </summary>
	public bool IsDarkOrLight(int attrBit)
	{
		if(attrBit < 0){
			return false;
		}
		if((attrBit & (int)CardParameter.AttributeBit.Dark) > 0){
			return true;
		}
		if((attrBit & (int)CardParameter.AttributeBit.Light) > 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Maps an attribute bit combination to the base sphere sprite name. Dark and Light only choose
	/// an overlay, so a colour plus one of them shares the plain colour's sprite: 9 and 17 resolve
	/// like 1. Any value not listed, such as 0, returns string.Empty.
	/// </summary>
	public string GetAttrSphereName(int attrBit){
		
		string answer = string.Empty;
		
		// The cases are raw integers, so they stay correct only while the AttributeBit values
		// match the sums noted beside each label.
		switch(attrBit){
			case 1:	//CardParameter.AttributeBit.Fire :
			case 9:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Dark :
			case 17://CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Light :
				answer = "genre_Sphere3";
				break;
			case 2:	//CardParameter.AttributeBit.Water :
			case 10:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Dark :
			case 18:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Light :
				answer = "genre_Sphere1";
				break;
			case 4:	//CardParameter.AttributeBit.Tree :
			case 12:	//CardParameter.AttributeBit.Tree + CardParameter.AttributeBit.Dark :
			case 20:	//CardParameter.AttributeBit.Tree + CardParameter.AttributeBit.Light :
				answer = "genre_Sphere2";
				break;
			case 3:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Water :
				answer = "genre_Sphere4";
				break;
			case 5:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Tree :
				answer = "genre_Sphere5";
				break;
			case 6:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Tree :
				answer = "genre_Sphere6";
				break;
			case 7:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Tree :
				answer = "genre_Sphere7";
				break;
		}
		
		return answer;
	}
	
	/// <summary>
	/// Circle counterpart of GetAttrSphereName with the same case table. Keep the two in step so a
	/// panel's sphere and circle show the same combination.
	/// </summary>
	public string GetAttrCircleName(int attrBit){
		
		string answer = string.Empty;
		
		switch(attrBit){
			case 1:	//CardParameter.AttributeBit.Fire :
			case 9:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Dark :
			case 17://CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Light :
				answer = "genre_Circle3";
				break;
			case 2:	//CardParameter.AttributeBit.Water :
			case 10:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Dark :
			case 18:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Light :
				answer = "genre_Circle1";
				break;
			case 4:	//CardParameter.AttributeBit.Tree :
			case 12:	//CardParameter.AttributeBit.Tree + CardParameter.AttributeBit.Dark :
			case 20:	//CardParameter.AttributeBit.Tree + CardParameter.AttributeBit.Light :
				answer = "genre_Circle2";
				break;
			case 3:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Water :
				answer = "genre_Circle4";
				break;
			case 5:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Tree :
				answer = "genre_Circle5";
				break;
			case 6:	//CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Tree :
				answer = "genre_Circle6";
				break;
			case 7:	//CardParameter.AttributeBit.Fire + CardParameter.AttributeBit.Water + CardParameter.AttributeBit.Tree :
				answer = "genre_Circle7";
				break;
		}
		
		return answer;
	}
	
	/// <summary>
	/// Returns the overlay sphere sprite for Dark or Light, or null when neither bit is set. Dark
	/// is tested first, so a value carrying both bits gets the Dark overlay.
	/// </summary>
	public string GetAttrSphereAdditionalName(int attrBit){
		
		if((attrBit & (int)CardParameter.AttributeBit.Dark) > 0){
			return "genre_Sphere8_2";
		}
		if((attrBit & (int)CardParameter.AttributeBit.Light) > 0){
			return "genre_Sphere16_2";
		}
		return null;
	}
	
	/// <summary>
	/// Circle overlay counterpart, with the same test order and the same null result as
	/// GetAttrSphereAdditionalName.
	/// </summary>
	public string GetAttrCircleAdditionalName(int attrBit){
		if((attrBit & (int)CardParameter.AttributeBit.Dark) > 0){
			return "genre_Circle8_2";
		}
		if((attrBit & (int)CardParameter.AttributeBit.Light) > 0){
			return "genre_Circle16_2";
		}
		return null;
	}

    /// シャッフルデータ取得
    private int GetShuffleAttr(int rand_2color,int rand_3color,int seed){

        int answer = -1;

        // スロット表示でランダム効果
        int slot_rand = UnityEngine.Random.Range(0,100);
        // slot_rand runs from 0 to 99, so rand_3color and rand_2color act as stacked percentages.
        // With 10 and 30, rolls 0-9 give all three colours, 10-39 give a two-attribute pair and
        // 40-99 give one colour. This draws from whatever state UnityEngine.Random currently
        // holds.
        if (slot_rand < rand_3color) {

            answer = (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Tree;

        } else if (slot_rand < rand_3color + rand_2color) {

            // Nine equally likely pairs: each two-way mix of Fire, Water and Tree, plus each of
            // those three with Dark or with Light. Dark and Light are never paired with each
            // other.
            int[] part_list = new int[9]{
                (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Water,
                (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Tree,
                (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Tree,
                (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Dark,
                (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Light,
                (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Dark,
                (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Light,
                (int)CardParameter.AttributeBit.Tree|(int)CardParameter.AttributeBit.Dark,
                (int)CardParameter.AttributeBit.Tree|(int)CardParameter.AttributeBit.Light
            };
            answer = part_list[UnityEngine.Random.Range(0,part_list.Length)];

        } else {

                // 単一属性
                int[] type_list = new int[3]{
                    1, //火
                    2, //水
                    4  //木
                };
                // Single-colour fallback picks 1, 2 or 4 uniformly, so Dark and Light never appear
                // on their own.
                answer = type_list[UnityEngine.Random.Range(0,type_list.Length)];
        }

        return answer;
    }

    // パネルの数だけ属性をシャッフルする
    private int[] GetShuffleAttrs(int rand_2color, int rand_3color, int seed) {
        // 確率は引数
        int[] answer = new int[m_genrePanelObj.Length];  // パネル1枚につき属性は1つ出す
        // Saves the global generator state and reseeds it, so the same seed and panel count
        // produce the same attribute sequence.
        int bk_seed = UnityEngine.Random.seed;
        UnityEngine.Random.seed = seed;

        int part = 0;
        for (int i = 0; i < answer.Length;i ++) {
            // One 0-99 roll per panel against the same stacked thresholds as GetShuffleAttr. The
            // pair and single branches each consume a second draw, so changing branch order or
            // list contents shifts every later panel for the same seed.
            part = UnityEngine.Random.Range(0, 100);

            if (part < rand_3color) {

                answer[i] = (int)CardParameter.AttributeBit.Fire | (int)CardParameter.AttributeBit.Water | (int)CardParameter.AttributeBit.Tree;

            } else if (part < rand_3color + rand_2color) {

                int[] part_list = new int[9]{
                        (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Water,
                        (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Tree,
                        (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Tree,
                        (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Dark,
                        (int)CardParameter.AttributeBit.Fire|(int)CardParameter.AttributeBit.Light,
                        (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Dark,
                        (int)CardParameter.AttributeBit.Water|(int)CardParameter.AttributeBit.Light,
                        (int)CardParameter.AttributeBit.Tree|(int)CardParameter.AttributeBit.Dark,
                        (int)CardParameter.AttributeBit.Tree|(int)CardParameter.AttributeBit.Light
                    };
                answer[i] = part_list[UnityEngine.Random.Range(0, part_list.Length)];

            } else {

                int[] type_list = new int[3] {
                        1, //火
                        2, //水
                        4  //木
                    };
                answer[i] = type_list[UnityEngine.Random.Range(0, type_list.Length)];
            }
        }

        // Restores the saved state so the fixed seed does not carry into later random calls
        // elsewhere.
        UnityEngine.Random.seed = bk_seed;

        return answer;
    }

    /// 指定した属性をリーダーのシャッフルに混ぜる
    private int[] GetShuffleAttrs(int attr, int rand_2color, int rand_3color, int seed) {
        // リーダーのみ好きな属性を入れれる
        int[] answer = GetShuffleAttrs(rand_2color, rand_3color, seed);

        // Walks the panels in order and writes attr into the first panel that has no supporter, no
        // quiz override, no ex-awake supporter and, when defending, no valid coop override. The
        // break means at most one panel changes, and if none qualifies the shuffle is returned
        // unchanged. quizInfoList must hold at least one entry per panel.
        for (int i = 0; i < answer.Length; ++i) {
            if (0 < quizInfoList[i].data.supporterId) {
                continue;
            }
            if (quizInfoList[i].data.quizOverrideInfoID > 0) {
                continue;
            }
            if (quizInfoList[i].data.exAwakeSupporterId > 0) {
                continue;
            }
            if (EL_Singleton<GameManager>.I.IsDefender() && quizInfoList[i].data.HasValidCoopOverrideQuizInfo()) {
                continue;
            }
            answer[i] = attr;
            break;
        }

        return answer;
    }

    /// <summary>
    /// Chooses the removal list builder by quiz type. JudgeGroup has its own builder, and every
    /// other value, including unknown ones, falls through to the four-answer version.
    /// </summary>
    private int[] GetDeleteAnswers(int seed, int num) {
        Quiz.Type type = (Quiz.Type)GetCurrentQuizType();
        switch (type) {
            case Quiz.Type.JudgeGroup: return GetDeleteAnswerIndexList_JudgeGroup(seed, num);
            case Quiz.Type.Answers4: default: return GetDeleteAnswerIndexList_Answer4(seed, num);
        }
    }

    // シャドーシーフ効果 4択問題で効果対象となるボタンのリスト取得
    private int[] GetDeleteAnswerIndexList_Answer4(int seed, int num) {
        // With no target buttons there is nothing to remove, so an empty array is returned before
        // any shuffling.
        List<GameObject> target = GetSSAnswerTargetList();
        if (target == null) return new int[0];
        if (target.Count <= 0)  return new int[0];

        // 正解以外の選択肢indexを取得
        int[] answerIndexes = new int[target.Count];
        // Starts from the identity order 0..n-1. The shuffle below permutes these indexes, not the
        // GameObjects themselves.
        for (int i = 0; i < target.Count; ++i) {
            answerIndexes[i] = i;
        }

        // シードにより、回答していない選択肢を決定
        // 「Fisher–Yatesアルゴリズム」
        // http://ja.wikipedia.org/wiki/Fisher%E2%80%93Yates%E3%82%A2%E3%83%AB%E3%82%B4%E3%83%AA%E3%82%BA%E3%83%A0
        if (1 < answerIndexes.Length) {
            // A System.Random built from a fixed seed yields the same permutation for the same
            // seed and count. Each pass swaps slot i-1 with a random j in [0, i), so with four
            // buttons i takes the values 4, 3 and 2.
            System.Random rnd = new System.Random(seed);
            for (int i = answerIndexes.Length; 1 < i; --i) {
                int j = rnd.Next(i);
                int k = answerIndexes[j];
                answerIndexes[j] = answerIndexes[i - 1];
                answerIndexes[i - 1] = k;
            }
        }

        // 指定した数だけインデックス値を取得
        int getNum = Mathf.Min(target.Count, num);
        int[] ret = new int[getNum];
        for (int i = 0; i < getNum; ++i) {
            ret[i] = answerIndexes[i];
        }

        return ret;
    }

    // シャドーシーフ効果 2択問題で効果対象となるボタンのリスト取得
    private int[] GetDeleteAnswerIndexList_JudgeGroup(int seed, int num) {
        // Same seeded shuffle-and-take as GetDeleteAnswerIndexList_Answer4, applied to the
        // two-choice target list. A change to either method should be mirrored in the other.
        List<GameObject> target = GetSSAnswerTargetList();
        if (target == null) return new int[0];
        if (target.Count <= 0)  return new int[0];

        // 正解以外の選択肢indexを取得
        int[] answerIndexes = new int[target.Count];
        for (int i = 0; i < target.Count; ++i) {
            answerIndexes[i] = i;
        }

        // シードにより、回答していない選択肢を決定
        // 「Fisher–Yatesアルゴリズム」
        // http://ja.wikipedia.org/wiki/Fisher%E2%80%93Yates%E3%82%A2%E3%83%AB%E3%82%B4%E3%83%AA%E3%82%BA%E3%83%A0
        if (1 < answerIndexes.Length) {
            System.Random rnd = new System.Random(seed);
            for (int i = answerIndexes.Length; 1 < i; --i) {
                int j = rnd.Next(i);
                int k = answerIndexes[j];
                answerIndexes[j] = answerIndexes[i - 1];
                answerIndexes[i - 1] = k;
            }
        }

        // 指定した数だけインデックス値を取得
        int getNum = Mathf.Min(target.Count, num);
        int[] ret = new int[getNum];
        for (int i = 0; i < getNum; ++i) {
            ret[i] = answerIndexes[i];
        }

        return ret;
    }

    /// 属性変化演出終了
	private void OnFlashed(){

       // パネル
	   exSprite  w_spr;
	   
       // 完了コールバックは最初に動かしたパネルのみ
       bool isWaitRock = false;
	   
		// Runs as the flasher's iTween completion. isWaitRock becomes true after the first
		// repainted panel, so only that panel's drop tween calls
		// OnCompleteMoveGenrePanelAfterFlash. Later panels get "dummy", which keeps the follow-up
		// from firing once per panel.
		for(int i = 0;i < m_genrePanelObj.Length;i ++){

            // Panels with a supporter, an override, an ex-awake supporter or a defender coop
            // override are skipped by the same rules as the attr overload of GetShuffleAttrs. They
            // keep their look and are not dropped.
            if (quizInfoList[i].data.supporterId > 0) {
                continue;
            }
            if (quizInfoList[i].data.quizOverrideInfoID > 0) {
                continue;
            }
            if (quizInfoList[i].data.exAwakeSupporterId > 0) {
                continue;
            }
            if (EL_Singleton<GameManager>.I.IsDefender() && quizInfoList[i].data.HasValidCoopOverrideQuizInfo()) {
                continue;
            }

	        // Repaints the base sphere and circle from the panel's attr through the name lookups
	        // above.
	        w_spr = m_genrePanelObj[i].transform.FindChild("GenreSphere").GetComponent<exSprite>();
            exAtlas atlas = w_spr.atlas;
            w_spr.SetSprite(atlas,atlas.GetIndexByName(GetAttrSphereName(quizInfoList[i].data.attr)));
			w_spr.Commit();
	
			w_spr = m_genrePanelObj[i].transform.FindChild("GenreCircle").GetComponent<exSprite>();
			w_spr.SetSprite(w_spr.atlas, w_spr.atlas.GetIndexByName(GetAttrCircleName(quizInfoList[i].data.attr)));
			w_spr.Commit();
			
			// Dark or Light adds overlay sprites on top of the base colour. Otherwise both
			// overlays are hidden so an earlier Dark or Light look does not linger.
			if(IsDarkOrLight(quizInfoList[i].data.attr)){
				w_spr = m_genreSphereAdd[i].GetComponent<exSprite>();
				
				// The setup runs only when the overlay is being switched on: its colour is reset
				// to white, its material shader is set to alpha blended, and any running iTween on
				// it is stopped before new tweens are added.
				if(!m_genreSphereAdd[i].activeSelf){
					m_genreSphereAdd[i].SetActive(true);
					w_spr.color = Color.white;
                    // エフェクトで使用しているマテリアルにシェーダを適用する
                    MeshRenderer mr = w_spr.GetComponent<MeshRenderer>();
                    if (mr != null && mr.material != null) {
                        mr.material.shader = Shader.Find("ex2D/Alpha Blended");
                    }
                    iTween.Stop(m_genreSphereAdd[i]);
				}
                atlas = w_spr.atlas;
                w_spr.SetSprite(atlas, atlas.GetIndexByName(GetAttrSphereAdditionalName(quizInfoList[i].data.attr)));
				w_spr.Commit();
				
				
				
				// The circle overlay gets the same activation steps as the sphere overlay above.
				w_spr = m_genreCircleAdd[i].GetComponent<exSprite>();
				
				if(!m_genreCircleAdd[i].activeSelf){
					m_genreCircleAdd[i].SetActive(true);
					w_spr.color = Color.white;
                    MeshRenderer mr = w_spr.GetComponent<MeshRenderer>();
                    if (mr != null && mr.material != null) {
                        mr.material.shader = Shader.Find("ex2D/Alpha Blended");
                    }
                    iTween.Stop(m_genreCircleAdd[i]);
				}
                atlas = w_spr.atlas;
                w_spr.SetSprite(atlas, atlas.GetIndexByName(GetAttrCircleAdditionalName(quizInfoList[i].data.attr)));
				w_spr.Commit();
			}else{
				if(m_genreSphereAdd[i].activeSelf){
					m_genreSphereAdd[i].SetActive(false);
				}
				if(m_genreCircleAdd[i].activeSelf){
					m_genreCircleAdd[i].SetActive(false);
				}
			}
            
            PlaySphereFlash(i);

	        PlayRotationGenreSphere(i);
	        
			// Spins the circle overlay a full turn every 6 s in a loop after a 0.1 s delay, even
			// when the overlay is hidden. The panel is then moved 10 units down and tweened back
			// to its saved position over PANEL_IN_TIME with easeOutBack, which produces the
			// drop-in.
			iTween.RotateAdd(m_genreCircleAdd[i], iTween.Hash(
				"z", -360f,
				"looptype", iTween.LoopType.loop,
				"delay" ,0.1f, 	
				"time", 6f,
				"easetype", iTween.EaseType.linear		
				));
			
			//上位置.
			Vector3 pos = m_genrePanelObj[i].transform.position;
			
			//位置調整
			m_genrePanelObj[i].transform.position += new Vector3(0.0f, -10.0f, 0.0f);
			
	        //パネル降下.
			iTween.MoveTo(m_genrePanelObj[i].gameObject, iTween.Hash(
				"position",pos,
				"looptype",iTween.LoopType.none,
				"time",PANEL_IN_TIME,
				"oncomplete",isWaitRock?"dummy":"OnCompleteMoveGenrePanelAfterFlash",
				"oncompletetarget",gameObject,
				"easetype",iTween.EaseType.easeOutBack,
				"absoluteapply",true,
				"absolutecomplete",true
				));
				
			// Set after the MoveTo call so the first eligible panel is the one that owns the
			// completion callback.
			isWaitRock = true;
		}



        // When every panel was skipped, no drop tween exists to fire the callback, so the
        // special-panel request is made directly.
        if (!isWaitRock) {
            OnCompleteMoveGenrePanelAfterFlash();
        }

        // The flasher is destroyed after the panel tweens are queued, and the field is cleared so
        // the next flash starts from null.
        Destroy(flasher);
        flasher = null;

	}

    /// 属性変化演出終了
    private void OnFlashedNoRotate() {

        // Ends the no-rotate flash without repainting any panel, clearing the field the same way
        // OnFlashed does.
        Destroy(flasher);
        flasher = null;

    }

    /// パネルが立ち上がった
    private void OnCompleteMoveGenrePanelAfterFlash() {
        // Reached from the first panel's drop tween, or directly from OnFlashed when no panel
        // moved.
        RequestInvokeCharSpecialPanel();
    }

    /// スペシャルパネルの効果発動をリクエスト
    public void PrepareSpecialPanelProcess(float rate = 1.0f) {
        //処理をスキップする場合
        if (m_spPanelResultList == null) {
            // A null result list leaves every QuizData untouched and the enable flag as it was.
            return;
        }

        // スペシャルパネルを上書き
        for (int i = 0, iLengh = m_genrePanelObj.Length; i < iLengh; i++) {
            // パネル
            GameObject genrePanel = m_genrePanelObj[i];
            // A missing panel, quiz info, data or result skips only that index.
            // m_spPanelResultList is indexed by panel and must be at least as long as
            // m_genrePanelObj.
            if (genrePanel == null) {
                continue;
            }
            // クイズ情報
            QuizInfo info = quizInfoList[i];
            if (info == null) {
                continue;
            }
            QuizData data = quizInfoList[i].data;
            if (data == null) {
                continue;
            }
            // スペシャルパネル情報
            SpPanelResult spResult = m_spPanelResultList[i];
            if (spResult == null) {
                continue;
            }

            // スペシャルパネルを上書き前に始めていたスペシャルパネルは、終了させる
            if (data.spPanelTypes.Count > 0) {
                GenrePanel panel = genrePanel.GetComponent<GenrePanel>();
                if (panel != null) {
                    panel.RequestStopSpecialPanelEffect();
                }
            }

            // 上書き
            data.spPanelTypes = spResult.panelTypes;
            data.spPanelRatioTypeDic = spResult.ratioTypeDic;
            data.spPanelRatioValueDic = spResult.ratioValueDic;

            // スペシャルパネルの色違いが残らないように、パネルに出る色の数にあわせてパネルの種類も削る
            QuizData.ColorCount colorCount = data.GetPanelColorCount();
            List<int> removeSpPanelTypes = new List<int>();
            // With one colour and rate 1, the rolled ratios are kept as they are. Otherwise a
            // fresh ratio dictionary is built from the sub value for two colours, the ext value
            // for three, or else the base value, scaled by rate and floored. For example, base 30
            // at rate 0.5 gives 15, and base 1 at rate 0.5 gives 0.
            if (colorCount != QuizData.ColorCount.OneColor || rate != 1.0f) {
                Dictionary<int, int> spPanelRatioValueDic = new Dictionary<int, int>();
                int spPanelRatioValue = 0;
                for (int j = 0; j < spResult.panelTypes.Count; j++) {
                    int lpSpPanelType = spResult.panelTypes[j];
                    // スペシャルパネルの割合を取得
                    spPanelRatioValue = spResult.ratioValueDic[lpSpPanelType];
                    if (colorCount == QuizData.ColorCount.TwoColors && spResult.HasSubValue(lpSpPanelType)) {
                        // 間違いパネルの割合も指定されている場合は間違いパネルの割合を使用する
                        spPanelRatioValue = spResult.ratioValueSubDic[lpSpPanelType];
                    } else if (colorCount == QuizData.ColorCount.ThreeColors && spResult.HasExtValue(lpSpPanelType)) {
                        // 3色パネルの割合も指定されている場合は3色パネルの割合を使用する
                        spPanelRatioValue = spResult.ratioValueExtDic[lpSpPanelType];
                    }

                    // 割合
                    spPanelRatioValue = Mathf.FloorToInt(spPanelRatioValue * rate);

                    // 0%なら、削除リストに入れ、最後に削除する
                    if (spPanelRatioValue == 0) {
                        // A type that floors to 0% is left out of the new ratios and queued for
                        // removal, so no panel shows a 0% special panel.
                        removeSpPanelTypes.Add(lpSpPanelType);
                        continue;
                    }
                    // 割合
                    spPanelRatioValueDic.Add(lpSpPanelType, spPanelRatioValue);
                }
                data.spPanelRatioValueDic = spPanelRatioValueDic;
            }

            int removeSpPanelTypeCount = removeSpPanelTypes.Count;
            if (removeSpPanelTypeCount > 0) {
                // Copies the type list and ratio-type dictionary before removing entries, so the
                // shared collections assigned above keep their full contents.
                data.spPanelTypes = new List<int>(data.spPanelTypes);
                data.spPanelRatioTypeDic = new Dictionary<int, int>(data.spPanelRatioTypeDic);
                for (int l = 0; l < removeSpPanelTypeCount; l++) {
                    data.spPanelTypes.Remove(removeSpPanelTypes[l]);
                    data.spPanelRatioTypeDic.Remove(removeSpPanelTypes[l]);
                }
            }
        }

        //リストを掃除しておく
        ResetSpecialPanelDataList();

        // Set after the reset because ResetSpecialPanelDataList also clears this flag. Swapping
        // the two steps would leave the effects disabled.
        m_isEnableSpecialPanelEffect = true;
    }

    /// スペシャルパネルの効果発動をリクエスト
    public void RequestInvokeCharSpecialPanel() {
        // Panel effects run only after PrepareSpecialPanelProcess has enabled them. A panel
        // already selected is skipped, and only panels with at least one special type get the
        // appear effect.
        if (m_isEnableSpecialPanelEffect) {
            // キャラ情報
            for (int i = 0, iLengh = m_genrePanelObj.Length; i < iLengh; i++) {
                // パネル
                GameObject genrePanel = m_genrePanelObj[i];
                if (genrePanel == null) {
                    continue;
                }
                // クイズ情報
                QuizInfo info = quizInfoList[i];
                if (info == null) {
                    continue;
                }
                QuizData data = quizInfoList[i].data;
                if (data == null) {
                    continue;
                }

                // 選択中のクイズならスキップ
                if (data.state == QuizData.State.Selected) {
                    continue;
                }

                bool isNewQuizPanelType = IsNewQuizPanelType((Quiz.Type)data.type);
                if (data.spPanelTypes.Count > 0) {
                    InvokeSpPanelAppearEffect(data, genrePanel, isNewQuizPanelType, true);
                }
            }
        }

        // サポーター情報
        DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
        // Supporter skills are flagged only in the GATLIN play type with supporters present. Every
        // other case returns here before the reset, leaving m_isEnableSpecialPanelEffect as it
        // was.
        Consts.EVENT_DUNGEON_PLAY_TYPE gatlinType = EL_Singleton<GameManager>.GetInstance().GetEventDungeonPlayType();
        switch (gatlinType) {
            case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
                if (!deckMan.HasSupporterListByType(gatlinType)) {
                    return;
                }
                foreach (Supporter supporter in deckMan.GetSupporterListByType(gatlinType)) {
                    supporter.IsRuntimeSupporterSkill = true;
                }
                break;
            default:
                return;
        }

        //演出を行う場合は、リストを掃除しておく
        ResetSpecialPanelDataList();
    }

    /// ランダムにスペシャルパネルのリストをリストアップする
    private SpPanelResult[] ListupRandomSpecialPanelDataList(int targetGroupId, int spPanelNum = 0, bool isEnemySkill = false, bool isSupporter = false, bool isUnSupporter = false) {
        // Always four slots, one per quiz panel. The method returns null instead when no
        // special-panel data matches the group.
        SpPanelResult[] panelResult = new SpPanelResult[4];

        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
        // スペシャルパネルのデータを検索
        SpecialPanelData specialPnanelData = GetSpecialPanelData(targetGroupId, isEnemySkill, isSupporter, isUnSupporter);
        if (specialPnanelData == null) {
            return null;
        }

        // Coop2Pではターン開始時のシードを使う
        if (gameMan.IsCoop2P()) {
            // In Coop2P the global generator is seeded from the turn's start data, so the rolls
            // below follow that shared seed.
            UnityEngine.Random.seed = EL_Singleton<Coop2PManager>.GetInstance().CurrentTurnStartData.randomSeed;
        }

        int[] skipList = null;
        // A spPanelNum of 1 to 3 limits how many panels can get a special panel: 4 - spPanelNum
        // distinct positions from 1 to 4 are picked to skip, so spPanelNum 1 skips three. Zero, or
        // any value above 3, skips none.
        if (0 < spPanelNum && spPanelNum <= 3) {
            int tempSkipNum = 4 - spPanelNum;
            skipList = new int[tempSkipNum];
            skipList = GetRandomNumArray(tempSkipNum);
        }

        // スペシャルパネルの情報をクイズの数分用意しておく
        for (int listCount = 0; listCount < 4; ++listCount) {
            SpPanelResult spResult = new SpPanelResult();
            // 配列を初期化
            panelResult[listCount] = spResult;

            // スペシャルパネルの数が指定されていて、スキップ対象に含まれる場合は、次へ
            if (0 < spPanelNum && spPanelNum <= 3 && skipList != null) {
                List<int> areaList = new List<int>();
                areaList.AddRange(skipList);
                // skipList holds 1-based positions, hence listCount + 1. A skipped slot keeps an
                // empty SpPanelResult rather than null.
                if (areaList.Contains(listCount + 1)) {
                    continue;
                }
            }

            // 確率を合計（各々の確率を100%と考えれば1-トータルが分母）
            List<SpPanelProbData> probDataList = specialPnanelData.PanelProbDataList;
            // The Prob values are summed as relative weights, so they need not add up to 100.
            int listProb = 0;
            foreach (SpPanelProbData listData in probDataList) {
                listProb += listData.Prob;
            }

            // トータルから1を引いたものまでで指定し、0のみを除外。0％表示の回避措置。
            int randProb = UnityEngine.Random.Range(1, listProb);
            int areaProb = 0;
            foreach (SpPanelProbData listData in probDataList) {
                areaProb += listData.Prob;
                if (randProb <= areaProb) {
                    // The chosen entry's collections are assigned by reference, not copied.
                    spResult.panelTypes = listData.Types;
                    spResult.ratioTypeDic = listData.RatioTypeDic;
                    spResult.ratioValueDic = listData.RatioValueDic;
                    spResult.ratioValueSubDic = listData.RatioValueSubDic;
                    spResult.ratioValueExtDic = listData.RatioValueExtDic;
                    break;
                }
            }
        }


        return panelResult;
    }

    /// <summary>
    /// Picks the lookup by source. Enemy skills use isUnSupporter to choose the separate
    /// event-supporter search; otherwise the supporter or character search is used, and
    /// isUnSupporter is read only when isEnemySkill is true. This method reads the gameMan member,
    /// so that member must already be set.
    /// </summary>
    private SpecialPanelData GetSpecialPanelData(int targetGroupId, bool isEnemySkill = false, bool isSupporter = false, bool isUnSupporter = false) {
        if (isEnemySkill) {
            // イベントサポーター対策で追加
            if (isUnSupporter) {
                return gameMan.SearchEnemySpecialPanelForUnSupporter(targetGroupId);
            } else {
                return gameMan.SearchEnemySpecialPanel(targetGroupId);
            }
        } else if (isSupporter) {
            return gameMan.SearchSpecialPanelForSupporter(targetGroupId);
        }
        return gameMan.SearchCharSpecialPanel(targetGroupId);
    }

    /// その時点までのスペシャルパネルの情報を消し去る
    private void ResetSpecialPanelDataList() {
        // Clears both the rolled results and the enable flag, so no special panels run until new
        // results arrive and a new prepare call is made.
        m_spPanelResultList = null;
        m_isEnableSpecialPanelEffect = false;
    }

    /// <summary>
    /// Draws spPanelSkipNum distinct numbers from 1 to 4 without replacement by removing each pick
    /// from the list; 3 might give 2, 4, 1. A count above 4 would index an empty list, and the
    /// caller above only passes 1 to 3.
    /// </summary>
    private int[] GetRandomNumArray(int spPanelSkipNum) {
        int[] numArray = new int[spPanelSkipNum];
        List<int> canUseNumList;
        int randNum;
        // 1～4まで

        List<int> forList = new List<int> { 1, 2, 3, 4 };

        canUseNumList = forList;

        for (var i = 0; i < spPanelSkipNum; i++) {
            randNum = canUseNumList[UnityEngine.Random.Range(0, canUseNumList.Count)];
            numArray[i] = randNum;
            canUseNumList.Remove(randNum);
        }
        return numArray;
    }

    /// 敵の毒ダメージ
    private void ProcessEnemyPoison() {
        // Enemy poison damage and the kill-type update happen immediately. The one-second wait
        // comes before the buff flag is cleared.
        EL_Singleton<EnemyManager>.GetInstance().PoisonDamage();
        EL_Singleton<QuestManager>.GetInstance().UpdateKillType(QuestManager.KillType.Poison);

        StartCoroutine(Utils.WaitForSecondsCallback(1.0f, () => {
            // As defender, the damage gathered this turn is sent once after the wait, and the
            // local list is cleared so it is not sent again.
            if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
                if (m_localTurnDamage.Count > 0) {
                    m_webSocket.SendAttackDamage(m_localTurnDamage);
                    m_localTurnDamage.Clear();
                }
            }
            EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
        })); // 等の待ち時間
    }
    /// 敵の必倒ウォーラント
    private void ProcessEnemyDeathWarrant() {
        // 必倒ウォーラントによる敵の行動割合変化
        StartCoroutine(EL_Singleton<EnemyManager>.GetInstance().ProcessDeathWarrant());
    }

    /// 敵のタイムボム９(時限爆弾)
    private void ProcessEnemyTimeBom() {
        // Completion comes from EnemyManager's callback rather than a timer, so the buff flag
        // clears only when the time-bomb handling calls back.
        EL_Singleton<EnemyManager>.GetInstance().ProcessTimeBom(
            () => { m_isProcessingBuff = false; }
            );
    }

    /// 敵の逃亡フラグ
    private void ProcessEnemyEscape() {
        // Escape handling also clears the buff flag through EnemyManager's callback.
        EL_Singleton<EnemyManager>.GetInstance().ProcessEscape(
            () => { m_isProcessingBuff = false; }
            );
    }




    /// カードの毒ダメージ
    private void ProcessCardPoison() {
        EL_Singleton<DeckManager>.GetInstance().PoisonDamage();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);

        float waitTime = 0.5f;
        StartCoroutine(Utils.WaitForSecondsCallback(waitTime, () => {
            EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
        })); // 等の待ち時間

    }

    /// カードのリジェネ
    private void ProcessCardRegeneration() {
        EL_Singleton<DeckManager>.GetInstance().DoRegeneration();
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);

        float waitTime = 1.0f;
        StartCoroutine(Utils.WaitForSecondsCallback(waitTime, () => {
            EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
        })); // 等の待ち時間
    }


    /// カードの狂化ダメージ
    private void ProcessCardBerserkDamage() {
        // Waits PANEL_IN_TIME, the panel drop-in duration, before dealing berserk damage, then
        // clears the buff flag after a further 0.5 s. The flag stays set through both waits.
        StartCoroutine(Utils.WaitForSecondsCallback(PANEL_IN_TIME, () => {
            DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
            deckManager.BerserkDamage();
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);

            // サポーター初回狂化スキル用処理
            if (EL_Singleton<GameManager>.GetInstance().IsInvokeFillFlush ||
                EL_Singleton<GameManager>.GetInstance().IsInvokeFillFlushPrevTurn) {
                // Runs when the fill-flush flag was set this turn or the previous one. Clearing
                // both flags afterwards makes the supporter initial-angry step happen once per
                // trigger.
                deckManager.DoSupporterInitAngry();
                EL_Singleton<EnemyManager>.GetInstance().DoSupporterInitAngry();
                EL_Singleton<GameManager>.GetInstance().IsInvokeFillFlushPrevTurn = false;
                EL_Singleton<GameManager>.GetInstance().IsInvokeFillFlush = false;
            }

            float waitTime = 0.5f;
            StartCoroutine(Utils.WaitForSecondsCallback(waitTime, () => {
                EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
            })); // 等の待ち時間
        })); // 等の待ち時間
    }

    /// カードのスペシャルサポート
    private void ProcessCardSpSupport() {
        float waitTime = 0.1f;
        StartCoroutine(Utils.WaitForSecondsCallback(waitTime, () => {
            // The buff flag is cleared by ReactivateSpSupport's callback, so its timing depends on
            // that call and not only on the 0.1 s wait.
            EL_Singleton<DeckManager>.GetInstance().ReactivateSpSupport(() => {
                EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
            }, false);
        })); // 等の待ち時間

    }

    /// カードの応援
    private void ProcessCardMoraleEnhance() {
        EL_Singleton<DeckManager>.GetInstance().UpdateMoraleEnhance();

        float waitTime = 0.5f;
        StartCoroutine(Utils.WaitForSecondsCallback(waitTime, () => {
            EL_Singleton<QuizManager>.GetInstance().IsProcessingBuff = false;
        })); // 等の待ち時間
    }

    // カードの属性反転効果を解除
    private void ProcessCardInverseAttr() {
        // カードのターン終了をを処理
        List<Card> cardList = EL_Singleton<DeckManager>.I.GetCardList();
        // With no cards there is nothing to tick, so the flag is cleared and the method returns at
        // once.
        if (null == cardList || 1 > cardList.Count) {
            m_isProcessingBuff = false;
            return;
        }

        Card.Buff buff;
        int i = 0, iLength = cardList.Count;
        for (; i < iLength; ++i) {
            buff = cardList[i].GetBuff(Card.BuffType.InverseAttr);
            // Endless buffs are never ended here. A finite buff on a deck card at its last turn is
            // only flagged for reset, and m_isSomeoneWillDestroyInverseAttrBuff records that at
            // least one such card exists.
            if (null == buff || buff.isEndless) {
                continue;
            }

            if (1 == buff.turn) {
                m_isSomeoneWillDestroyInverseAttrBuff = true;
                cardList[i].SetInvokeFlag_ResetInverseAttrEffect();
            }
        }

        // 逃げカードのターン終了を処理
        Card escapeCard = EL_Singleton<DeckManager>.I.GetEscapeCard();
        if (null != escapeCard) {
            buff = escapeCard.GetBuff(Card.BuffType.InverseAttr);
            // The escape card is handled at once instead: a finite buff at turn 1 or below is
            // destroyed, and the card's icon and attribute view are refreshed.
            if (null != buff && 1 >= buff.turn && false == buff.isEndless) {
                escapeCard.DestroyBuff(Card.BuffType.InverseAttr, true);
                escapeCard.ResetIconEffect();
                escapeCard.CheckInverseAttrView();
            }
        }

        // Cleared synchronously, since nothing in this handler waits.
        m_isProcessingBuff = false;
    }

    private void ProcessFLDAttack() {
        EL_Singleton<FieldBuffManager>.GetInstance().PlayFLDAttackEffect();
    }

    private void ProcessFLDAttackOnDeck() {
        EL_Singleton<FieldBuffManager>.GetInstance().PlayFLDAttackEffectOnDeck();
    }
    private void ProcessChainEnhance() {
        EL_Singleton<FieldBuffManager>.GetInstance().PlayChainEnhanceEffect();
    }

    // ターン終了時に発生するボムバーストとカードタイプの機能をまとめる
    private void ProcessBurstAttack() {
        EL_Singleton<FieldBuffManager>.GetInstance().PlayBurstAttackEffect();
    }

    // バーストアタック終了時にダメージを送信する
    public void OnFinishBurstAttack(List<RaidDamageInfo> damageList) {
        // Only the defender sends burst damage over the raid socket; other modes do nothing here.
        if (gameMan.IsDefender()) {
            m_webSocket.SendBurstAttack(damageList);
        }
    }

    public void OnFinishCoop2PBurstAttack(List<Coop2PAttackData> damageList) {
        // Only Coop2P sends burst damage over the Coop2P socket.
        if (gameMan.IsCoop2P()) {
            m_coop2PWebSocket.SendBurstAttack(damageList);
        }
    }
    
    // ターン終了時に発生する死の宣告（ハートの毒ダメージ）
    private void ProcessCardDeathSend() {
        bool isProcessDeathSend = false;
        // DeathSend's return value decides whether the background flash runs. isProcessDeathSend
        // decides whether this method clears the buff flag, which it does only when that value is
        // false.
        if (EL_Singleton<DeckManager>.GetInstance().DeathSend(out isProcessDeathSend)) {
            GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
            Hashtable param = iTween.Hash(
                "from", new Color(0.39f, 0.0f, 0.0f),
                "to", gameMan.defaultMulBGColor,
                "time", 1.0f,
                "onupdate", "OnUpdateSendMulBGColor",
                "absoluteapply", true
                );
            // Finishes any running iTween on this object before starting the colour tween, which
            // fades from dark red back to the default colour over 1 s. OnUpdateSendMulBGColor
            // writes each step into GameManager.mulBGColor.
            iTween.Complete(gameObject);
            iTween.ValueTo(this.gameObject, param);
        }
        
        if (!isProcessDeathSend) {
            m_isProcessingBuff = false;
        }
    }
    private void OnUpdateSendMulBGColor(Color col) {
        EL_Singleton<GameManager>.GetInstance().mulBGColor = col;
    }

    /// 怒モードセットアップ
    private bool SetupAngryState()
    {  
        // Refreshes the gameMan member, which GetSpecialPanelData also reads.
        gameMan = EL_Singleton<GameManager>.GetInstance();
        EnemyManager enemyMan = EL_Singleton<EnemyManager>.GetInstance();

        if (gameMan.IsCoop2P()) {
            // Coop2P saves the current state before any of the transitions below.
            m_coop2PBackupAngryState = state;
        }

        // When it is not time for angry mode, the turn ends normally by mode: raid sync for
        // defenders, Coop2P sync for Coop2P, and plain turn end otherwise. The false result tells
        // the caller that no angry state was entered.
        if (!enemyMan.CheckAngryModeTiming(true)) {
            // 怒モードではない場合は通常ターンの終了処理へ
            if (gameMan.IsDefender()) {
                SetState(State.RaidSyncEnemyInfoInit);
            } else if (gameMan.IsCoop2P()) {
                SetState(State.Coop2PSyncEnemyInfoInit);
            } else {
                SetState(State.TurnEndInit);
            }
            return false;
        } 

        // 怒モード突入予約の開始処理
        enemyMan.SetupAngryMode();
        // レイド・3Dエリクエ演出形態のクエストなら、カメラ演出、演出用に怒モード中フラグ付与
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
            Enemy[] enemies = enemyMan.GetRaidEnemys();
            for (int i = 0; i < enemies.Length; ++i) {
                Enemy enemy = enemies[i];
                bool hasAngryAttrByAI = false;
                if (enemy.HasAngryAttrByAI()) {
                    hasAngryAttrByAI = true;
                }
                m_raidUI.SetAngryMode(i, true, hasAngryAttrByAI);
                enemy.RaidEnemyCtrl.AddAngryEffect(true);
            }
            m_raidUI.SetActiveEnemyUI(false);

            // カメラ演出
            m_raidCameraController.Play(BTLCAMERA_MOTIONID.AngryIn, true, CameraAnimationCtrl.BlendType.Easing, 0f,
                (bool isImmediate) => {}, null);
        }

        // effectTime is reset before entering State.Angry so that state's timing starts from zero.
        effectTime = 0.0f;
        SetState(State.Angry);
        return true;
    }











    /// メニューオープン指示 
    private void OnMenuPressed(EX2D_Button button) {
        // クイズから以外のメニュー呼び出しを制限
        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
        // Coop2P has its own gate. Other modes allow the menu only during the quiz or genre
        // select.
        if (gameMan.IsCoop2P()) {
            if (!IsMenuButtonEnable_Coop2P()) {
                return;
            }
        }
        else {
            if (state != State.Quiz && state != State.GenreSelect){
                return;
            }
        }

        // No menu opens while the NPC manager is skipping the user's turn.
        if (EL_Singleton<NpcManager>.GetInstance() != null && EL_Singleton<NpcManager>.GetInstance().IsSkipUserTurn()) {
            return;
        }

        // The previous state is saved before switching to Menu so it can be recovered later.
        state_backup = state;  
        SetState(State.Menu);
		
		cnt = 0;

        // 出題中のクエスチョンに通知
        if (m_question != null) {
            m_question.OnMenuPressed();
        }

        // リトレイか撤退選択肢の表示判定
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // Shows the quest menu with extra options when the player status enables it and quest data
        // exists; otherwise the retire-only menu is shown.
        if (EL_Singleton<PlayersStatus>.GetInstance().IsQuestMenuPlusEnabled() && questData != null) {
            m_QuestMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/QuestMenu"));
        }else{
            m_QuestMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetireMenu"));
        }
            
        // シーンにメニューを出す
        m_QuestMenu.transform.parent = this.transform;
        // Placed at local z -200 under this object. Init is called through IQuestMenu, so either
        // prefab works as long as it carries a component implementing that interface.
        m_QuestMenu.transform.localPosition = new Vector3(0,0,-200);
        
        (m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu).Init();
    }

    /// 属性シャッフル指示 
    private void OnShufflePressed(EX2D_Button button){
        // Shuffle is offered only in genre select. The state is backed up and set to Shuffle while
        // the yes/no dialog is open.
        if(state != State.GenreSelect) {
            return;
        }
        state_backup = state;
        SetState(State.Shuffle);

        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, -1117, OnClosedShuffleDialog, 0);

        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle()) {
            // Raid and single 3D battles move the dialog to DialogPosition.
            EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
        }

    }
    

    /// シャッフルダイアログ終了
    private void OnClosedShuffleDialog(int _result){
        // A result of 1 moves to Defense with effectTime reset, and 0 restores the backed-up
        // state. Any other result changes nothing, leaving the state at Shuffle.
        if(_result == 1){ 
            SetState(State.Defense);
            effectTime = 0.0f;
        }else if(_result == 0){ 
            RecoverBackupState();
        }
    }

}
