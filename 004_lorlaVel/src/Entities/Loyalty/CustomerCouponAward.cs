/*
 * Records a coupon awarded to one customer; the coupon Guid is optional and the code is plain
 * text.
 */
using System;

namespace lorlaVel.Entities.Loyalty
{
  public class CustomerCouponAward
  {
    public Guid Uid { get; set; }
    public Guid CustomerUid { get; set; }
    public Guid? CouponUid { get; set; }
    public string CouponCode { get; set; }
  }
}
