/// <summary>
/// Subclass of ConnectGameControl whose overrides of Awake, Start, Update, NextQuestionView and
/// _CreateGhostTextArea only call the base versions and add no behaviour of their own.
/// </summary>
public class ArsWorkGameControl : ConnectGameControl
{
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }
    public override void NextQuestionView()
    {
        base.NextQuestionView();
    }
    protected override GhostTextArea _CreateGhostTextArea()
    {
        return base._CreateGhostTextArea();
    }
}
