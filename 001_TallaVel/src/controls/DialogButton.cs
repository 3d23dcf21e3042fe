/*
 * Button subclass that declares no members of its own beyond controls_FormButton.
 */
namespace TallaVel.controls
{
    public class DialogButton : controls_FormButton { }
}
