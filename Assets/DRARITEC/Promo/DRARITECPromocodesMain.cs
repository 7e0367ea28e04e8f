/*
 * Runs promocode activation as a singleton that persists across scenes. Awake creates the server
 * client and UI adapter and subscribes to the client's result and reward events. LaunchActivation
 * marks the process busy and sends the code. The client's result callback raises ActivationFailed
 * for every response except successful activation, shows the response popup, then clears the busy
 * flag. Rewards reach listeners separately, through RewardAdd and ActivationSucceeded. The busy
 * flag's setter raises the started and completed events, so listeners see both ends of each
 * activation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Promo
{
    public class DRARITECPromocodesMain : MonoBehaviour
    {
        public event System.Action<Reward> ActivationSucceeded;
        public event System.Action ActivationFailed;
        public event System.Action ActivationProcessStarted;
        public event System.Action ActivationProcessCompleted;

        public static DRARITECPromocodesMain Instance { get; private set; }
        
        /// <summary>
        /// Every assignment raises an event, even when the value does not change: true raises
        /// ActivationProcessStarted and false raises ActivationProcessCompleted.
        /// </summary>
        public bool InActivationProcess
        {
            get { return _inActivationProcess; }
            private set
            {
                _inActivationProcess = value;
                
                if (value)
                {
                    if (ActivationProcessStarted != null)
                    {
                        ActivationProcessStarted();
                    }                    
                }
                else
                {
                    if (ActivationProcessCompleted != null)
                    {
                        ActivationProcessCompleted();
                    }
                }
            }
        }

        /// <summary>
        /// The server and keys are serialized so they can be set in the Inspector. They are passed
        /// to the client once, in Init, so later edits do not reach a client that already exists.
        /// </summary>
        [SerializeField]
        private string _apiKey = "YOUR_API_KEY";

        [SerializeField]
        private string _secretKey = "YOUR_SECRET_KEY";

        [SerializeField]
        private string _server = "promo.example";

        private bool _inActivationProcess;
        private Clientpromocodes _clientpromocodes;
        private IUserInterface _uiAdapter;

        /// <summary>
        /// A call made while an activation is pending is ignored, so only one code is tested at a
        /// time.
        /// </summary>
        public void LaunchActivation(string promocode)
        {
            if (InActivationProcess)
            {
                return;
            }

            InActivationProcess = true;

            _clientpromocodes.TestPromocode(promocode);
        }

        public IEnumerable<Reward> GetRewards()
        {
            return _clientpromocodes.GetRewards();
        }

        public void ShowPromocodesEnterWindow()
        {
            _uiAdapter.ShowPromocodesEnterWindow();
        }

        private void Awake()
        {
            // A second instance destroys its own object before Init runs, so it never creates a
            // client. Its OnDestroy then returns early because it is not Instance.
            if (Instance != null)
            {
                Debug.LogError("[DRARITECPromocodes] DRARITECPromocodesMain already created");
                Destroy(gameObject);
                return;
            }
        
            Init();

            Instance = this;

            DontDestroyOnLoad(gameObject);
            Debug.Log("[DRARITECPromocodes] DRARITECPromocodesMain started");
        }

        private void OnDestroy()
        {
            if (Instance != this)
            {
                return;
            }

            Instance = null;

            _clientpromocodes.ResultRequest -= OnCompleteActivationProcess;
            _clientpromocodes.RewardAdd -= OnNewReward;
        }

        private void Init()
        {
            _clientpromocodes = new Clientpromocodes(_server, _apiKey, _secretKey);
            _uiAdapter = NativeUiBuilder.CreateNativeUiInstance();

            _clientpromocodes.ResultRequest += OnCompleteActivationProcess;
            _clientpromocodes.RewardAdd += OnNewReward;
        }

        private void OnNewReward(Reward reward)
        {
            if (ActivationSucceeded != null)
            {
                ActivationSucceeded(reward);
            }
        }

        /// <summary>
        /// PromoSuccessfullyActivated raises no event here, because success listeners are notified
        /// through OnNewReward. Any response not listed counts as a failure. The busy flag is
        /// cleared last, so ActivationProcessCompleted fires after the popup call.
        /// </summary>
        private void OnCompleteActivationProcess(ServerResponse result)
        {
            switch (result)
            {
                case ServerResponse.PromoNotFound:
                case ServerResponse.PromoAlredyActivated:
                case ServerResponse.PromoEmpty:
                case ServerResponse.NoInternet:
                case ServerResponse.PromoServerError:
                case ServerResponse.PromoNotValidScheme:
                    OnActivationFailed();
                    break;
                case ServerResponse.PromoSuccessfullyActivated:
                    break;
                default:
                    OnActivationFailed();
                    break;
            }

            ShowMessagePopup(result);

            InActivationProcess = false;
        }

        private void ShowMessagePopup(ServerResponse result)
        {
            _uiAdapter.ShowMessagePopup(result);
        }


        private void OnActivationFailed()
        {
            if (ActivationFailed != null)
            {
                ActivationFailed();
            }
        }
    }
}
