// The namespace of the UI state machine's helpers. CharacterPanelIcon and CharacterPanelPopup
// import it; none of its types is used in code, so it is only declared here.
namespace FSM
{
}
