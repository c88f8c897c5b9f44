/*
 * Declares only an internal two-member enum, Sentido.
 */
using track.application.Logic.Objects;

namespace track.application.Logic
{
    internal enum Sentido { OriginalFinal, FinalOriginal };

}
