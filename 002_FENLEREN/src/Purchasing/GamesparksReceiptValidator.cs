/*
 * Checks a store receipt against the GameSparks backend, and holds back checks that arrive before
 * the player is authenticated. While GameSparks is not authenticated, a call with a false default
 * is queued, and the authentication handler is subscribed when the first item is queued. A call
 * with a true default is answered true at once. When authentication arrives, the handler replays
 * each queued call through Validate and then unsubscribes. An authenticated call parses the
 * receipt with StoreReceipt and sends a Google Play purchase request only when both the signature
 * and the signed JSON are present; the callback later carries the server's verdict, while the
 * return value is just the caller's default.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Platforms;
using FENLEREN.Debugging;
using UnityEngine;

namespace FENLEREN.Purchasing
{
    public class GamesparksReceiptValidator : IReceiptValidator
    {
        /// <summary>
        /// Holds the arguments of a Validate call made before authentication, so the call can be
        /// replayed unchanged later.
        /// </summary>
        private struct QueuedValidation
        {
            public ProductMetadata product;
            public string receipt;
            public bool defaultReturnValue;
            public Action<bool> callback;

            public QueuedValidation(ProductMetadata product, string receipt, bool defaultReturnValue, Action<bool> callback)
            {
                this.product = product;
                this.receipt = receipt;
                this.defaultReturnValue = defaultReturnValue;
                this.callback = callback;
            }
        }
        
        /// <summary>
        /// Is non-empty only while the handler is subscribed to GS.GameSparksAuthenticated; its
        /// count decides whether Validate subscribes.
        /// </summary>
        private Queue<QueuedValidation> m_QueuedValidations = new Queue<QueuedValidation>();
        
        private void _OnGameSparksAuthenticated(string playerId)
        {
            // The event can fire while the session is still not authenticated; the queue is then
            // kept and the handler stays subscribed for a later event.
            if (GS.Authenticated)
            {
                while (m_QueuedValidations.Count > 0)
                {
                    // GS.Authenticated is true here, so each replayed call goes straight to the
                    // server request instead of being queued again.
                    Validate(m_QueuedValidations.Dequeue());
                }

                GS.GameSparksAuthenticated -= _OnGameSparksAuthenticated;
            }
        }

        private bool Validate(QueuedValidation queuedValidation)
        {
            return Validate(queuedValidation.product, queuedValidation.receipt, queuedValidation.defaultReturnValue, queuedValidation.callback);
        }

        public bool Validate(ProductMetadata product, string receipt, bool defaultReturnValue, Action<bool> callback)
        {
            if (!GS.Authenticated)
            {
                if (!defaultReturnValue) // add our query to a queue if it gets resolved positively while not logged in
                {
                    // Subscribing only for the first queued item attaches the handler once,
                    // however many validations are waiting.
                    if (m_QueuedValidations.Count == 0)
                    {
                        GS.GameSparksAuthenticated += _OnGameSparksAuthenticated;
                    }

                    m_QueuedValidations.Enqueue(new QueuedValidation(product, receipt, defaultReturnValue, callback));
                }
                else // finish the query positively since it already resolved true in a previous check
                {
                    callback.Invoke(defaultReturnValue);
                }

                // Either way the return value is the default; a queued call's real outcome arrives
                // only through its callback.
                return defaultReturnValue;
            }

            var sr = new StoreReceipt(receipt);
            var payload = sr.GetGooglePayload();

            if (payload.IsNotEmpty())
            {
                new GooglePlayBuyGoodsRequest()
                    .SetSignature(payload.signature)
                    .SetSignedData(payload.json)
                    .SetUniqueTransactionByPlayer(true)
                    .Send((response) =>
                    {
                        if (response.HasErrors)
                        {
                            if (response.Errors.ContainsKey("verificationError"))
                            {
                                if (response.Errors.GetString("verificationError") == "5")
                                {
                                    // user was already verified, we're fine
                                    callback.Invoke(true);
                                    return;
                                }
                            }

                            callback.Invoke(false);
                        }
                        else
                        {
                            callback.Invoke(true);
                        }
                    });

                // The request is asynchronous, so the immediate answer is the caller's default and
                // the verdict comes later through the callback.
                return defaultReturnValue;
            }

            // A receipt that is empty, comes from another store, or lacks a signature or signed
            // JSON fails both at once and through the callback.
            callback.Invoke(false);

            return false;
        }
    }
}
