using System;

/// <summary>
/// Research made once per contender: its name is in Contender.uncomplited while queued and in
/// complited when done, and the AbilitiesMethod method of its name applies it.
/// </summary>
[Serializable]
public class Improvement : CapabilityCommon
{
    public override bool Check(Data data)
    {
        var contender = data.contender;

        return !contender.IsProduced(Name) && !contender.IsProducing(Name) && base.Check(data);
    }

    public override void Queue(Data data)
    {
        data.contender.uncomplited.Add(Name);
    }

    public override void Cancel(Data data)
    {
        data.contender.uncomplited.Remove(Name);
    }

    public override void Finish(Data data)
    {
        var contender = data.contender;

        contender.uncomplited.Remove(Name);
        contender.complited.Add(Name);
        contender.abilitiesMethod.SendMessage(Name.RemoveSpace());
    }
}
