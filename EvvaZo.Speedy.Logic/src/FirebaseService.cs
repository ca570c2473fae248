/*
 * Reads the Firebase instance token, optionally waiting for it to change, and can delete the
 * instance id. GetToken polls IsTokenNotChanged about once a second for at most 15 seconds. It
 * then returns whatever token is current, even if still empty or unchanged.
 */
using System;
using System.Threading;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class FirebaseService : IFirebaseService
    {
        private readonly IFirebaseInstanceId firebaseInstanceId;

        public FirebaseService(IFirebaseInstanceId firebaseInstanceId)
        {
            this.firebaseInstanceId = firebaseInstanceId;
        }

        public ServiceResult<string> GetToken(string oldValue = null)
        {
            var start = DateTime.Now;
            // A null or empty oldValue means "wait only until a token exists"; otherwise the loop
            // also waits for a token different from oldValue.
            while (IsTokenNotChanged(oldValue))
            {
                var elapsedTime = DateTime.Now.Subtract(start);
                // After 15 seconds the loop stops and the current token, possibly still null or
                // the old value, is returned as a success.
                if (elapsedTime.TotalSeconds >= 15)
                {
                    break;
                }

                // Sleeps to the next whole second: at hh:mm:ss.300 it sleeps 700 ms, at .999 it
                // sleeps 1 ms.
                Thread.Sleep(1000 - DateTime.Now.Millisecond);
            }

            return ServiceResult<string>.Success(firebaseInstanceId.Token);
        }

        public ServiceResult RemoveToken()
        {
            firebaseInstanceId.DeleteInstanceId();
            return ServiceResult.Success();
        }

        private bool IsTokenNotChanged(string oldValue)
        {
            var token = firebaseInstanceId.Token;
            if (string.IsNullOrEmpty(token))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(oldValue) && token.Equals(oldValue))
            {
                return true;
            }

            return false;
        }
    }
}
