// カード編集画面のチュートリアルの段階
public static class TutorialDefine
{
    public static class TribeAttackStep
    {
        // カード手持ち操作のチュートリアル(売却まで)。ここまではソート・ページ送りを出さない
        public const Consts.TUTORIAL_ID HAND = Consts.TUTORIAL_ID.CARD_SALE;
    }
}
