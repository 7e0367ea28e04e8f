/*
 * Exception type for animation helper errors, with the three standard constructors that pass
 * message and inner exception to Exception.
 */
using System;

namespace DRARITEC.Unity.AnimationUtils {
    public class AnimationException : Exception {
        public AnimationException() {
        }

        public AnimationException(string message) : base(message) {
        }

        public AnimationException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
