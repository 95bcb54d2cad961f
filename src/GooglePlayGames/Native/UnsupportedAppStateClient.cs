namespace GooglePlayGames.Native
{
    using System;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;

    /// <summary>
    /// A dummy implementation of AppStateClient that says that it's not supported.
    /// </summary>
    internal class UnsupportedAppStateClient : AppStateClient
    {
        /// <summary>
        /// Included in every exception thrown, so callers can see why cloud state is unavailable.
        /// </summary>
        private readonly string mMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsupportedAppStateClient" /> class.
        /// </summary>
        /// <param name="message">The message to include in any exceptions thrown.</param>
        internal UnsupportedAppStateClient(string message)
        {
            this.mMessage = Misc.CheckNotNull(message);
        }

        /// <summary>
        /// Loads the state for the specified slot from the cloud.
        /// </summary>
        /// <param name='slot'>The slot to load the state from.</param>
        /// <param name='listener'>The listener to be called when the operation completes.</param>
        public void LoadState(int slot, OnStateLoadedListener listener)
        {
            // Throws on every call and never invokes the listener, so callers must catch rather
            // than wait for a callback.
            throw new NotImplementedException(this.mMessage);
        }

        /// <summary>
        /// Updates the state in the specified slot with the given data.
        /// If no state is present for this slot, one will be created if allowed by the limits.
        /// </summary>
        /// <param name='slot'>The slot to load the state from.</param>
        /// <param name='data'>The data to write to the cloud..</param>
        /// <param name='listener'>The listener to be called when the operation completes.</param>
        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
        {
            // Throws here too: nothing is written and the listener is never called.
            throw new NotImplementedException(this.mMessage);
        }
    }
}
