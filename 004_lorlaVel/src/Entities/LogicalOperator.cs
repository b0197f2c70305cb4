/*
 * Operators for combining conditions. No member is zero, so default(LogicalOperator) matches no
 * named operator.
 */
namespace lorlaVel.Entities;

public enum LogicalOperator
{
    AND = 1,
    OR = 2,
    XOR = 3
}
