/*
 * Declares WordBehaviour in the Vuforia namespace as a subclass of WordAbstractBehaviour that adds
 * no members.
 */
using UnityEngine;

namespace Vuforia
{
    public class WordBehaviour : WordAbstractBehaviour
    {

    }
}
