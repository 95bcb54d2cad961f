/*
 * Component that pairs a ResultItem with a GearCard and has no behavior of its own.
 */
using GearSummonRemote;
using UnityEngine;
using Sydaza;

public class GearSummonInfo : MonoBehaviour
{
    public ResultItem itemData;
    public GearCard gearCard;
}
