/*
 * Lists AI behaviour modes and finer submodes; both enums number members implicitly from zero.
 */
using UnityEngine;

namespace Overload
{
    public enum AIModeType
    {
        ASLEEP,
        SEARCHING,
        APPROACH,
        CHARGE,
        BACKOFF,
        CIRCLE,
        PATHFIND,
        STATION,
        ZIGZAG,
        GETBEHIND,
        AVOIDFRONT,
        DRIFT,
        STAYBACK,
        STILL,
        ZOOMPAST,
        ZOOMAWAY,
        RUNAWAY,
        DYING,
        GRIND,
        AMBUSH,
        SNIPER,
        NULL
    }

    public enum AISubmodeType
    {
        /// <summary>
        /// NULL is the first submode, so it is the zero default of AISubmodeType.
        /// </summary>
        NULL,
        LURKING,
        INITIAL_ATTACK,
        ATTACK,
        WAIT,
        PATHFIND,
        BACKUP
    }
} // namespace Overload
