/*
 * Boolean combinators starting at 1; no member is 0, so default(LogicalOperator) matches no name.
 */
namespace lorlaVel.Entities;

public enum LogicalOperator
{

	AND = 1,

	OR = 2,

	XOR = 3
}
