/*
 * Fires balls at quiz answer objects to remove some or all answers, with a separate setup for each
 * quiz type. SetupAction clears the flags and dispatches on the current quiz type. Each setup
 * picks targets, mostly through a shuffle seeded with the card's attack seed, and launches one
 * ball per target along a three-point path from the card's on-screen position. Action is polled
 * until every ball reports IsEnd, and then Cleanup destroys them. In most setups the ball
 * callbacks call OnCompleteCallback, which asks QuizManager for full or partial removal depending
 * on isAllDelete.
 */
using UnityEngine;
using System.Collections.Generic;

//全解答削除、一部解答削除用のスぺシャルスキル攻撃
class SpecialSkill_Answer : SpecialSkill_Base
{
    // アタッチされてるオブジェクト
    Ball[] _ball;

    /// <summary>
    /// isAllDelete is set when SSParam is 3 and selects the QuizManager callback; destroy_num is
    /// how many balls the current setup launches.
    /// </summary>
    bool isAllDelete = false;
    int destroy_num = 0;

    public SpecialSkill_Answer( Card card ) : base( card )
    {
    }

    // 初期化
    void ResetParams()
    {
        // Cleared before every setup, so a setup that returns early leaves no ball count or
        // all-delete flag behind.
        isAllDelete = false;
        destroy_num = 0;
    }

    //初期化
    protected override void SetupAction()
    {
        ResetParams();
        // クイズの判別で別の挙動に分ける
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        // Without a QuizManager the four-answer setup is used, and it returns at once because it
        // needs the manager.
        if ( quizManager != null )
        {
            int quizType = quizManager.GetCurrentQuizType();
            if ( quizType == ( int )Quiz.Type.ChangeChara )
            {
                // チェンジキャラクイズの場合
                SetUpOnChangeCharaQuiz();
            }
            else if ( quizType == ( int )Quiz.Type.Slide )
            {
                SetUpOnSlideQuiz();
            }
            else if ( quizType == ( int )Quiz.Type.LineMatching )
            {
                SetUpOnLineMatching();
            }
            else if ( quizType == ( int )Quiz.Type.Multi )
            {
                SetUpOnMultiAnswers();
            }
            else if (quizType == (int)Quiz.Type.JudgeGroup )
            {
                SetUpOnJudgeGroup();
            }
            else if ( quizType == ( int )Quiz.Type.TraceChara )
            {
                SetUpOnTraceChara();
            }
            else
            {
                SetUpOnAnswer4Quiz();
            }
        }
        else
        {
            SetUpOnAnswer4Quiz();
        }
    }

    /// <summary>
    /// Four-answer quiz. Here the count is min(buttons, SSParam) even when SSParam is 3. For
    /// example, 4 buttons with SSParam 3 give 3 balls with isAllDelete true, where the other
    /// list-based setups would hit all 4.
    /// </summary>
    private void SetUpOnAnswer4Quiz()
    {
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        if ( quizManager == null || gameManager == null )
        {
            return;
        }

        //攻撃側のみ、ボールが当たる番号を保存しておく
        List<int> list = quizManager.GetSkillAnswerEffectList();
        // The shared effect list is emptied even if the setup then returns for lack of targets.
        // Only the defender or co-op 2P side refills it with the hit indices below.
        list.Clear();

        //解答ボタンのオブジェクト取得
        List<GameObject> listObj = quizManager.GetSSAnswerTargetList();

        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        // A seeded shuffle, so the first destroy_num entries are distinct buttons and the same
        // seed always picks the same ones.
        int[] indexTable = GetIndexTable( listObj.Count, _card.attackSeed );
        isAllDelete = ( SSParam == 3 );
        // The card's big character position is projected to the screen by the battle camera, its
        // depth is dropped, and it is mapped into UI-camera world space as the start point of
        // every ball.
        Vector3 uiPos = gameManager.BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = gameManager.UICamera.ScreenToWorldPoint( uiPos );
        destroy_num = Mathf.Min( listObj.Count, SSParam );
        // One random side, -90 or 90 degrees, is shared by every ball of this cast.
        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        _ball = new Ball[destroy_num];
        for ( int i = 0; i < _ball.Length; ++i )
        {
            _ball[i] = ( Ball ) Object.Instantiate( _card.ball );
            GameObject obj = listObj[indexTable[i]];

            // The aim point is shifted by -191 on x as well as -10 on z; the other setups use only
            // the z offset.
            Vector3 targetPos = obj.transform.position + new Vector3( -191, 0, -10 );
            Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
            Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

            //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
            Vector3[] pos = new Vector3[3];
            pos[0] = uiPos;
            // The midpoint of the straight path is pushed off the line by a random 0 to 150 units
            // along the rotated vector. 0 gives a straight flight and larger values give a curve
            // bending to the chosen side.
            pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
            pos[2] = targetPos;

            // Only the last ball carries the completion callback, so OnCompleteCallback runs once
            // for this quiz type; the earlier balls use plain Setup.
            if ( i == _ball.Length - 1 )
            {
                //効果音の再生で終了コールバックが欲しい場合に
                _ball[i].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, "SetOnAnswerAwayCallBack", OnCompleteCallback, _card.gameObject, false, -1 );
            }
            else
            {
                //ボールを飛ばす
                _ball[i].Setup( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, _card.gameObject, false );
            }

            //攻撃側のみ攻撃するボタンを保存
            if ( gameManager.IsDefender() || gameManager.IsCoop2P() )
            {
                list.Add( indexTable[i] );
            }
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
    }

    //スライドクイズの場合のセットアップ
    private void SetUpOnSlideQuiz()
    {
        // The code reads listObj as each slider's entries placed back to back, with each block's
        // size taken from singleCountList.
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

        //解答ボタンのオブジェクト取得
        List<GameObject> listObj = quizManager.GetSSAnswerTargetList();
        //それぞれのバーのマックスカウント数を確認
        List<int> singleCountList = quizManager.GetMaxCountOfEachSlider();
        int sliderCount = quizManager.GetSliderCount();
        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        // A slider count of 0 passes this check and yields no balls, so Action finishes on its
        // first poll.
        if ( sliderCount < 0 || singleCountList == null )
        {
            return;
        }

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        Vector3 uiPos = gameManager.BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = gameManager.UICamera.ScreenToWorldPoint( uiPos );

        isAllDelete = ( SSParam == 3 );
        int[] countTable = new int[sliderCount];
        destroy_num = 0;

        for ( int i = 0; i < sliderCount; ++i )
        {
            // Each slider gets all of its entries under all-delete, otherwise up to SSParam.
            // Example: sliders of 3 and 4 entries with SSParam 2 give counts 2 and 2, so 4 balls.
            countTable[i] = isAllDelete ? singleCountList[i] : Mathf.Min( singleCountList[i], SSParam );
            destroy_num += countTable[i];
        }

        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        _ball = new Ball[destroy_num];

        int targetIndex = 0;
        int ballIndex = 0;
        for ( int i = 0; i < sliderCount; ++i )
        {
            int count = countTable[i];
            // The same seed is reused for every slider; each gets a shuffle of 0..count-1 that is
            // offset by targetIndex into that slider's block.
            int[] indexTable = GetIndexTable( count, _card.attackSeed );

            for ( int k = 0; k < count; ++k )
            {
                _ball[ballIndex] = ( Ball ) Object.Instantiate( _card.ball );
                GameObject obj = listObj[targetIndex + indexTable[k]];

                Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
                Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
                Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

                //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
                Vector3[] pos = new Vector3[3];
                pos[0] = uiPos;
                pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
                pos[2] = targetPos;

                System.Action CompleteCallback = () =>
                {
                    OnCompleteCallback();
                };

                // Every ball here carries the callback, so OnCompleteCallback can run once per
                // ball; the change-chara, multi-answer and trace setups work the same way.
                _ball[ballIndex].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, "SetOnAnswerAwayCallBack", CompleteCallback, _card.gameObject, true, -1 );

                ++ballIndex;
            }
            // Advances by the slider's full size rather than by the balls fired, so the next
            // slider starts at its own block; in the example above the second slider starts at
            // index 3.
            targetIndex += singleCountList[i];
        }

        EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.QuizDelete);
    }

    private void SetUpOnChangeCharaQuiz()
    {
        int i = 0;
        //解答ボタンのオブジェクト取得
        List<GameObject> listObj = EL_Singleton<QuizManager>.GetInstance().GetSSAnswerTargetList();

        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        int[] indexTable = GetIndexTable( listObj.Count, _card.attackSeed );
        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( uiPos );

        isAllDelete = ( SSParam == 3 );
        // All targets when SSParam is 3, otherwise at most SSParam; for example, 5 targets with
        // SSParam 2 give 2.
        destroy_num = ( ( isAllDelete ) ? ( listObj.Count ) : ( Mathf.Min( listObj.Count, SSParam ) ) );
        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        _ball = new Ball[destroy_num];
        for ( i = 0; i < _ball.Length; ++i )
        {
            _ball[i] = ( Ball ) Object.Instantiate( _card.ball );
            GameObject obj = listObj[indexTable[i]];

            Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
            Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
            Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

            //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
            Vector3[] pos = new Vector3[3];
            pos[0] = uiPos;
            pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
            pos[2] = targetPos;


            System.Action CompleteCallback = () =>
            {
                OnCompleteCallback();
            };
            //文鎮のように飛んできて当たったらすぐ退場までのアニメーションをさせる
            _ball[i].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, "SetOnAnswerAwayCallBack", CompleteCallback, _card.gameObject, false, -1 );
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
    }

    private void SetUpOnLineMatching()
    {
        // Line matching: all-delete takes the left-side buttons, otherwise the SS target list, and
        // each chosen button and its correct partner are both hit.
        isAllDelete = ( SSParam == 3 );

        List<GameObject> listObj;
        if ( isAllDelete )
        {
            listObj = EL_Singleton<QuizManager>.GetInstance().GetLeftSideButtonObjectList();
        }
        else
        {
            listObj = EL_Singleton<QuizManager>.GetInstance().GetSSAnswerTargetList();
        }

        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        int[] indexTable = GetIndexTable( listObj.Count, _card.attackSeed );

        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( uiPos );

        destroy_num = ( ( isAllDelete ) ? ( listObj.Count ) : ( Mathf.Min( listObj.Count, SSParam ) ) );
        //処理的に消えるのが2つなのでトータルでは2倍消せます
        destroy_num = destroy_num * 2;

        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        // Balls 2i and 2i+1 go to the i-th chosen button and to its pair. Example: 5 targets with
        // SSParam 2 give 2 picks, doubled to 4 balls.
        int halfNum = destroy_num / 2;
        _ball = new Ball[destroy_num];
        for ( int i = 0; i < halfNum; ++i )
        {
            int targetNum = indexTable[i];
            LineMatchButton tmpLineMatchButton = listObj[targetNum].GetComponent<LineMatchButton>();
            for ( int k = 0; k < 2; ++k )
            {
                int ballNum = 2 * i + k;
                _ball[ballNum] = ( Ball ) Object.Instantiate( _card.ball );
                // k = 0 aims at the chosen button, and k = 1 aims at the object returned for its
                // correct id.
                GameObject obj = ( k != 0 ) ? ( tmpLineMatchButton.GetPareObj( tmpLineMatchButton.GetCorrectId ) ) : ( listObj[targetNum] );

                Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
                Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
                Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

                //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
                Vector3[] pos = new Vector3[3];
                pos[0] = uiPos;
                pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
                pos[2] = targetPos;

                // These balls have no target object and no completion callback; the line is
                // restored through CallbackParentToConnectLine instead.
                _ball[ballNum].Setup( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHitWithNullTarget", null, _card.gameObject, true );

                if ( ballNum == ( 2 * i ) )
                {
                    //0.1秒の遅れで順番に解答状態に戻していく
                    float waitTime = 0.1f;
                    // Scheduled once per pair and staggered by 0.1 s: pair 0 fires at
                    // DEFAULT_RETURN_WAIT_TIME, and pair 1 at that time plus 0.1.
                    tmpLineMatchButton.CallbackParentToConnectLine( tmpLineMatchButton.GetCorrectId, DEFAULT_RETURN_WAIT_TIME + i * waitTime, true );
                }
            }
            // This call is inside the outer loop, so the delete sound plays once per pair.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
        }
    }

    private void SetUpOnMultiAnswers()
    {
        List<GameObject> listObj = EL_Singleton<QuizManager>.GetInstance().GetSSAnswerTargetList();
        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        int[] indexTable = GetIndexTable( listObj.Count, _card.attackSeed );
        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( uiPos );

        isAllDelete = SSParam == 3;
        destroy_num = ( ( isAllDelete ) ? ( listObj.Count ) : ( Mathf.Min( listObj.Count, SSParam ) ) );
        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        _ball = new Ball[destroy_num];
        for ( int i = 0; i < _ball.Length; ++i )
        {
            _ball[i] = ( Ball ) Object.Instantiate( _card.ball );
            GameObject obj = listObj[indexTable[i]];

            Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
            Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
            Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

            //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
            Vector3[] pos = new Vector3[3];
            pos[0] = uiPos;
            pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
            pos[2] = targetPos;

            System.Action CompleteCallback = () =>
            {
                OnCompleteCallback();
            };
            _ball[i].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, "SetOnAnswerAwayCallBack", CompleteCallback, _card.gameObject, false, -1 );
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
    }

    private void SetUpOnJudgeGroup()
    {
        // Judge-group quiz: targets are taken in list order without a shuffle, and the balls use
        // the not-destroy hit method.
        QuizManager quizMg = EL_Singleton<QuizManager>.GetInstance();
        //解答ボタンのオブジェクト取得
        List<GameObject> listObj = quizMg.GetSSAnswerTargetList();

        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos = new Vector3( uiPos.x, uiPos.y, 0 );
        uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( uiPos );

        isAllDelete = SSParam == 3;
        destroy_num = ( ( isAllDelete ) ? ( listObj.Count ) : ( Mathf.Min( listObj.Count, SSParam ) ) );
        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        // Collects each hit object's choice number. Every callback captures this same array and
        // passes it to SetMoveChoiceObjectJudgeGroup.
        int[] indexs = new int[destroy_num];
        _ball = new Ball[destroy_num];
        for ( int i = 0; i < _ball.Length; ++i )
        {
            _ball[i] = ( Ball ) Object.Instantiate( _card.ball );
            // The first destroy_num objects of the list are hit, in order.
            GameObject obj = listObj[i];

            Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
            Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
            Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

            //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
            Vector3[] pos = new Vector3[3];
            pos[0] = uiPos;
            pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0f, 150f );
            pos[2] = targetPos;

            indexs[i] = obj.GetComponent<JudgeGroupChoiceObject>().choiceNumber;
            System.Action CompleteCallback = () =>
            {
                quizMg.SetMoveChoiceObjectJudgeGroup( indexs );
            };
            _ball[i].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHitNotDestroy", obj, "SetOnAnswerAwayCallBack", CompleteCallback, _card.gameObject, false, -1 );
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.QuizDelete);
    }

    private void SetUpOnTraceChara()
    {
        int i = 0;
        //解答ボタンのオブジェクト取得
        List<GameObject> listObj = EL_Singleton<QuizManager>.GetInstance().GetSSAnswerTargetList();

        if ( listObj == null )
        {
            return;
        }

        if ( listObj.Count <= 0 )
        {
            return;
        }

        int[] indexTable = GetIndexTable( listObj.Count, _card.attackSeed );
        Vector3 uiPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint( _card.CardCharaBig.transform.position );
        uiPos.z = 0;
        uiPos = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint( uiPos );

        isAllDelete = ( SSParam == 3 );
        destroy_num = ( ( isAllDelete ) ? ( listObj.Count ) : ( Mathf.Min( listObj.Count, SSParam ) ) );
        float sidePathRatio = ( ( Random.Range( 0, 2 ) != 0 ) ? ( -90 ) : ( 90 ) );
        _ball = new Ball[destroy_num];
        for ( i = 0; i < _ball.Length; ++i )
        {
            _ball[i] = ( Ball ) Object.Instantiate( _card.ball );
            GameObject obj = listObj[indexTable[i]];

            Vector3 targetPos = obj.transform.position + new Vector3( 0, 0, -10 );
            Vector3 vecDiff = ( targetPos - uiPos ) / 2f;
            Vector3 vecAddition = Quaternion.AngleAxis( sidePathRatio, vecDiff ) * Vector3.forward;

            //ボールに飛ばす位置情報作成（直線か曲線で飛ばすか決める）
            Vector3[] pos = new Vector3[3];
            pos[0] = uiPos;
            // This is the integer overload of Random.Range, so the curve offset is a whole number
            // from 0 to 149, unlike the float range used in the other setups.
            pos[1] = uiPos + vecDiff + vecAddition * Random.Range( 0, 150 );
            pos[2] = targetPos;

            System.Action CompleteCallback = () =>
            {
                OnCompleteCallback();
            };
            //文鎮のように飛んできて当たったらすぐ退場までのアニメーションをさせる
            _ball[i].SetupWithCallBack( Bullet.LIFE, pos, DEFAULT_RETURN_WAIT_TIME, "OnSSkilBallHit", obj, "SetOnAnswerAwayCallBack", CompleteCallback, _card.gameObject, true, -1 );
        }
    }

    //指定された個数分だけ重複しない番号配列を返す(フィッシャーイェーツのアルゴリズム)
    private int[] GetIndexTable( int count, int seed )
    {
        // Returns a permutation of 0..count-1. A count of 0 gives an empty array, and a count of 1
        // gives [0] without creating a random generator.
        int[] ret = new int[count];
        for ( int i = 0; i < count; ++i )
        {
            ret[i] = i;
        }

        if ( ret.Length > 1 )
        {
            // Seeded, so equal seeds and counts always give the same order.
            System.Random randomObj = new System.Random( seed );

            // Fisher-Yates from the end: for count 3, Next(3) picks the slot swapped into index 2,
            // then Next(2) picks the slot swapped into index 1.
            for ( int i = ret.Length; i > 1; --i )
            {
                int selectIndex = randomObj.Next( i );
                int swap = ret[selectIndex];
                ret[selectIndex] = ret[i - 1];
                ret[i - 1] = swap;
            }
        }

        return ret;
    }

    // グループ判定クイズは各オブジェクトに選択番号が付与されているので、それを取得するメソッド
    private int[] GetTargetIndex( List<GameObject> objList, int count )
    {
        // Reads the choice numbers of the first count objects; a count larger than the list makes
        // the indexer throw.
        int[] index = new int[count];
        for ( int i = 0; i < index.Length; ++i )
        {
            index[i] = objList[i].GetComponent<JudgeGroupChoiceObject>().choiceNumber;
        }

        return index;
    }

    // 各クイズごとの挙動
    protected override bool Action()
    {
        // True when there are no balls or every ball reports IsEnd. Cleanup then runs, and because
        // it nulls _ball, later polls also return true.
        bool bResult = true;
        if ( _ball != null )
        {
            foreach ( Ball ball in _ball )
            {
                if ( ball.IsEnd == false )
                {
                    bResult = false;
                }
            }
        }

        if ( bResult == true )
        {
            Cleanup();
        }
        return bResult;
    }

    /// <summary>
    /// Destroys each ball's GameObject and drops the array; with no balls it does nothing.
    /// </summary>
    protected override void Cleanup()
    {
        if ( _ball != null )
        {
            for ( int i = 0; i < _ball.Length; ++i )
            {
                Object.Destroy( _ball[i].gameObject );
                _ball[i] = null;
            }
            _ball = null;
        }
    }

    // スペシャルスキルのボールが当たった時の解答ボタンのぶっ飛ばし演出終了時にコールする関数ポインタ
    protected void OnCompleteCallback()
    {
        // isAllDelete selects the full-removal callback; otherwise the partial-removal one is
        // used.
        if ( isAllDelete )
        {
            // 全解答消し
            EL_Singleton<QuizManager>.GetInstance().OnSpSKill_Answer_CallBack();
        }
        else
        {
            // 一部解答消し
            EL_Singleton<QuizManager>.GetInstance().OnSpSKill_CutAnswer_CallBack();
        }
    }
}
