// Sign-in stand-in for the studio framework's Facebook manager: Facebook is not supported and nobody is signed in.
using UnityEngine;

namespace Union.Services
{
    /// <summary>
    /// The Facebook sign-in of the game; here nobody can sign in.
    /// </summary>
    public class FBManager : MonoBehaviour
    {
        public static bool IsFBSupported
        {
            get { return false; }
        }
    }
}
