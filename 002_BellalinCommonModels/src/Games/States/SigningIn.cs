/*
 * Holds the game in a blank state that ignores input until a sign-in callback arrives, then
 * returns to the previous state. OnGotSigninCallback only raises a flag. The next OnUpdate clears
 * the flag and calls NavigateBack, so the state change happens on the update path rather than
 * inside the callback.
 */
namespace Bellalin.Common.Models.Games.States {
    using Input;

    public class SigningIn : GameStateBase {
        public SigningIn() : base(GameStateType.SigningIn) {
            GotSigninCallback = false;
        }

        public bool GotSigninCallback { get;  private set; }
        public override BackgroundType? BackgroundType {
            get { return null; }
        }
        public override ForegroundType? ForegroundType {
            get { return Games.ForegroundType.None; }
        }
        public override bool IsTouch {
            get { return false; }
        }

        public override void Enter(IGameState previousGameState) {
            base.Enter(previousGameState);
        }

        public override void Exit(IGameState nextGameState) {
            base.Exit(nextGameState);
        }

        public override void OnUpdate(ref float elapsedTime) {
            if (this.GotSigninCallback) {
                this.GotSigninCallback = false;
                NavigateBack();
            }
        }

        /// <summary>
        /// Every input is refused while waiting.
        /// </summary>
        public override bool OnInput(IController controller, ActionType inputType) {
            return false;
        }

        public void OnGotSigninCallback() {
            this.GotSigninCallback = true;
        }
    }
}
