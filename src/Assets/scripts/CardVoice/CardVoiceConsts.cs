/*
 * Constants that classify card voice lines: a Type of routine or UI, and a Kind naming the game
 * occasion a voice line belongs to.
 */
using UnityEngine;

public static class CardVoiceConsts {

    public enum Type {
        ROUTINE,
        UI,
    }

    public enum Kind {
        START_BATTLE,
        COLLECT,
        LONG_TURN,
        DAMAGE,
        SS_1,
        SS_2,
        TO_LEGEND,
        DEAD,
        HELPER,
        CONTINUE,
        GAME_OVER,
        WIN_BATTLE,
        CLEAR_QUEST,
        DETAIL_ZOOM,
        DETAIL_VOICE,
        E_START_BATTLE,
        E_ATTACK_SKILL,
        E_SUPPORT_SKILL,
        E_DAMAGE,
        E_ANGRY,
        E_DEAD,
        E_RESURRECTION,
    }
}
