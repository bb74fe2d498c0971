/*
 * Picks one of six post-processing profiles by graphics quality and by whether the room or the
 * game view is shown, and drives the active profile's bloom and vignette. SetGraphicsQuality and
 * SetRoomMode both funnel into SetProfile, which stores the pair. When the profile actually
 * changes, SetProfile copies the live bloom and vignette values into the incoming profile so the
 * switch doesn't jump. The SetState overloads then overwrite those values, either straight from
 * one theme or room state or blended between two states by a transition factor. SetBloom and
 * SetVignette act on whatever profile is currently assigned, so one must be set before any
 * SetState call.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.PostProcessing;

    public class PostProcessingController : MonoBehaviour
    {
        [SerializeField]
        private PostProcessingBehaviour _postProcessingBehaviour;

        [Space]
        [SerializeField]
        private PostProcessingProfile _normalGame;
        [SerializeField]
        private PostProcessingProfile _normalRoom;

        [Space]
        [SerializeField]
        private PostProcessingProfile _goodGame;
        [SerializeField]
        private PostProcessingProfile _goodRoom;

        [Space]
        [SerializeField]
        private PostProcessingProfile _perfectGame;
        [SerializeField]
        private PostProcessingProfile _perfectRoom;

        /// <summary>
        /// Starts Undefined, so no profile is chosen until Normal, Good or Perfect is set; room
        /// view is the starting mode.
        /// </summary>
        private GraphicsQuality _graphicsQuality = GraphicsQuality.Undefined;
        private bool _isRoom = true;

        public void SetGraphicsQuality(GraphicsQuality graphicsQuality)
        {
            // Only a changed value reaches SetProfile; repeating the current quality or room flag
            // does nothing.
            if (_graphicsQuality != graphicsQuality) { SetProfile(graphicsQuality, _isRoom); }
        }

        public void SetRoomMode(bool isRoom)
        {
            if (isRoom != _isRoom) { SetProfile(_graphicsQuality, isRoom); }
        }

        public void SetPostProcessingEnabled(bool isEnabled)
        {
            // Toggles the whole behaviour; the selected profile and its values stay as they are.
            _postProcessingBehaviour.enabled = isEnabled;
        }

        private void SetProfile(GraphicsQuality graphicsQuality, bool isRoom)
        {
            // Both fields are stored before the switch, so an Undefined quality still keeps the
            // requested room flag. For example, SetRoomMode(false) at start stores _isRoom = false
            // and returns at default; a later SetGraphicsQuality(Good) then picks _goodGame.
            _graphicsQuality = graphicsQuality;
            _isRoom = isRoom;

            PostProcessingProfile profile;

            switch (graphicsQuality)
            {
                case GraphicsQuality.Normal:
                    profile = _isRoom ? _normalRoom : _normalGame;
                    break;
                case GraphicsQuality.Good:
                    profile = _isRoom ? _goodRoom : _goodGame;
                    break;
                case GraphicsQuality.Perfect:
                    profile = _isRoom ? _perfectRoom : _perfectGame;
                    break;
                default:
                    return;
            }

            // When a different profile replaces the current one, the current bloom intensity and
            // threshold and the vignette roundness, intensity, smoothness and colour are written
            // into the incoming profile first. This lets the values last set by SetState carry
            // over instead of reverting to that profile's own. The copy is skipped on the first
            // assignment, when no profile exists yet, and when the profile is unchanged.
            if (_postProcessingBehaviour.profile != null && _postProcessingBehaviour.profile != profile)
            {
                // Settings are read, edited and assigned back as a whole; only the assignment on
                // the model applies them.
                var currentBloom = _postProcessingBehaviour.profile.bloom.settings;
                var newBloom = profile.bloom.settings;

                newBloom.bloom.intensity = currentBloom.bloom.intensity;
                newBloom.bloom.threshold = currentBloom.bloom.threshold;

                profile.bloom.settings = newBloom;

                var currentVignette = _postProcessingBehaviour.profile.vignette.settings;
                var newVignette = profile.vignette.settings;

                newVignette.roundness = currentVignette.roundness;
                newVignette.intensity = currentVignette.intensity;
                newVignette.smoothness = currentVignette.smoothness;
                newVignette.color = currentVignette.color;

                profile.vignette.settings = newVignette;
            }

            _postProcessingBehaviour.profile = profile;
        }

        /// <summary>
        /// Applies one state with no blending; the ThemeState and RoomState overloads differ only
        /// in parameter type.
        /// </summary>
        public void SetState(ThemeState state)
        {
            SetBloom(state.BloomIntensity, state.BloomThreshold);
            SetVignette(state.VignetteRoundness, state.VignetteIntensity, state.VignetteSmoothness, state.VignetteColor);
        }

        public void SetState(RoomState state)
        {
            SetBloom(state.BloomIntensity, state.BloomThreshold);
            SetVignette(state.VignetteRoundness, state.VignetteIntensity, state.VignetteSmoothness, state.VignetteColor);
        }

        /// <summary>
        /// Blends each value from previousState to currentState. Mathf.Lerp and Color.Lerp clamp
        /// transition to 0..1, so 0 gives the previous state and 1 the current one; for example,
        /// BloomIntensity 2 to 4 at transition 0.25 gives 2.5. The four overloads cover every
        /// pairing of theme and room states.
        /// </summary>
        public void SetState(ThemeState previousState, ThemeState currentState, float transition)
        {
            var bloomThreshold = Mathf.Lerp(previousState.BloomThreshold, currentState.BloomThreshold, transition);
            var bloomIntensity = Mathf.Lerp(previousState.BloomIntensity, currentState.BloomIntensity, transition);

            SetBloom(bloomIntensity, bloomThreshold);

            var vignetteRoundness = Mathf.Lerp(previousState.VignetteRoundness, currentState.VignetteRoundness, transition);
            var vignetteIntensity = Mathf.Lerp(previousState.VignetteIntensity, currentState.VignetteIntensity, transition);
            var vignetteSmoothness = Mathf.Lerp(previousState.VignetteSmoothness, currentState.VignetteSmoothness, transition);
            var vignetteColor = Color.Lerp(previousState.VignetteColor, currentState.VignetteColor, transition);

            SetVignette(vignetteRoundness, vignetteIntensity, vignetteSmoothness, vignetteColor);
        }

        public void SetState(RoomState previousState, RoomState currentState, float transition)
        {
            var bloomThreshold = Mathf.Lerp(previousState.BloomThreshold, currentState.BloomThreshold, transition);
            var bloomIntensity = Mathf.Lerp(previousState.BloomIntensity, currentState.BloomIntensity, transition);

            SetBloom(bloomIntensity, bloomThreshold);

            var vignetteRoundness = Mathf.Lerp(previousState.VignetteRoundness, currentState.VignetteRoundness, transition);
            var vignetteIntensity = Mathf.Lerp(previousState.VignetteIntensity, currentState.VignetteIntensity, transition);
            var vignetteSmoothness = Mathf.Lerp(previousState.VignetteSmoothness, currentState.VignetteSmoothness, transition);
            var vignetteColor = Color.Lerp(previousState.VignetteColor, currentState.VignetteColor, transition);

            SetVignette(vignetteRoundness, vignetteIntensity, vignetteSmoothness, vignetteColor);
        }

        /// <summary>
        /// Same blend across a change from a theme state to a room state; the next overload covers
        /// the reverse.
        /// </summary>
        public void SetState(ThemeState previousState, RoomState currentState, float transition)
        {
            var bloomThreshold = Mathf.Lerp(previousState.BloomThreshold, currentState.BloomThreshold, transition);
            var bloomIntensity = Mathf.Lerp(previousState.BloomIntensity, currentState.BloomIntensity, transition);

            SetBloom(bloomIntensity, bloomThreshold);

            var vignetteRoundness = Mathf.Lerp(previousState.VignetteRoundness, currentState.VignetteRoundness, transition);
            var vignetteIntensity = Mathf.Lerp(previousState.VignetteIntensity, currentState.VignetteIntensity, transition);
            var vignetteSmoothness = Mathf.Lerp(previousState.VignetteSmoothness, currentState.VignetteSmoothness, transition);
            var vignetteColor = Color.Lerp(previousState.VignetteColor, currentState.VignetteColor, transition);

            SetVignette(vignetteRoundness, vignetteIntensity, vignetteSmoothness, vignetteColor);
        }

        public void SetState(RoomState previousState, ThemeState currentState, float transition)
        {
            var bloomThreshold = Mathf.Lerp(previousState.BloomThreshold, currentState.BloomThreshold, transition);
            var bloomIntensity = Mathf.Lerp(previousState.BloomIntensity, currentState.BloomIntensity, transition);

            SetBloom(bloomIntensity, bloomThreshold);

            var vignetteRoundness = Mathf.Lerp(previousState.VignetteRoundness, currentState.VignetteRoundness, transition);
            var vignetteIntensity = Mathf.Lerp(previousState.VignetteIntensity, currentState.VignetteIntensity, transition);
            var vignetteSmoothness = Mathf.Lerp(previousState.VignetteSmoothness, currentState.VignetteSmoothness, transition);
            var vignetteColor = Color.Lerp(previousState.VignetteColor, currentState.VignetteColor, transition);

            SetVignette(vignetteRoundness, vignetteIntensity, vignetteSmoothness, vignetteColor);
        }

        /// <summary>
        /// Reads the behaviour's profile directly, so a profile must already be assigned.
        /// </summary>
        private void SetBloom(float intensity, float threshold)
        {
            var bloom = _postProcessingBehaviour.profile.bloom.settings;

            bloom.bloom.intensity = intensity;
            bloom.bloom.threshold = threshold;

            _postProcessingBehaviour.profile.bloom.settings = bloom;
        }

        private void SetVignette(float roundness, float intensity, float smoothness, Color color)
        {
            var vignette = _postProcessingBehaviour.profile.vignette.settings;

            vignette.roundness = roundness;
            vignette.intensity = intensity;
            vignette.smoothness = smoothness;
            vignette.color = color;

            _postProcessingBehaviour.profile.vignette.settings = vignette;
        }
    }
