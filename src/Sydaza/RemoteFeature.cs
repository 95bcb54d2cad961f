using System;

namespace Sydaza {
    /// <summary>How the server treats a feature's request: PreValidated requests were checked by the client.</summary>
    public enum FeatureTypes {
        PreValidated,
    }

    /// <summary>SingleAction: one request of the feature at a time; another while it runs is refused.</summary>
    public enum FeatureModes {
        SingleAction,
    }

    /// <summary>ProcessUnordered: each answer is handled as it arrives.</summary>
    public enum OrderingPolicies {
        ProcessUnordered,
    }

    public class HttpRequest {
        public enum RequestTypes {
            GET,
            POST,
        }

        /// <summary>How a feature's request goes over HTTP.</summary>
        public class Config {
            public RequestTypes requestType = RequestTypes.POST;
        }
    }

    /// <summary>
    /// A request to the API server: its entry point (a path under the API server's address), its
    /// type, mode and ordering policy, and the HTTP settings.
    /// </summary>
    public abstract class RemoteFeature {
        public string entryPoint;
        public FeatureTypes type;
        public FeatureModes mode;
        public OrderingPolicies orderingPolicy;
        public readonly HttpRequest.Config config = new HttpRequest.Config();
    }

    /// <summary>A request that sends a TSend and answers a TReceive.</summary>
    public class DataRetrieveRemoteFeature<TSend, TReceive> : RemoteFeature {
    }

    /// <summary>How a request ended: success, the code (the server's, or a client-side one) and the error text.</summary>
    public class RemoteFeatureAnswerStatus {
        public bool success;
        public RemoteFeaturesCodes code;
        public string error;
    }
}
