/*
 * Classifies which kind of context a key identifies, from user to session.
 */
namespace lorlaVel.Connectors;

public enum ContextKeyType
{
    User      = 0,
    Client    = 1,
    OrgUnit   = 2,
    Store     = 3,
    Device    = 4,
    Customer  = 5, // use Client instead
    Session   = 6,
    Other     = 7,
}
