/*
 * Computes a repayment schedule for a principal at an annual percentage rate over a number of
 * months. Each period is reported through the yuehuankuan callback, and the interest is added up
 * in yuqushouyi. The constructor validates its inputs and derives the monthly rate and compound
 * factor that the four schedule methods share. yuehuankuan must be assigned before any schedule
 * method runs.
 */
using System;

namespace Phosphor.Global4
{
    public class LiXiJiSuan
    {
        public delegate void meiyueyihuan(int qishu,double huankuanjine,double benjin,double lixi,DateTime huankuanri);
        private double _jine = 0;
        private int _qixian;
        private int _nianlilv;
        private DateTime _qishiri;
        private double _lilv;
        private double _xishu;
        private double _benjin = 0;
        private double _meiciyinghuan = 0;
        /// <summary>
        /// Total interest. dengebenxi and dengebenjin add to it without resetting, so running
        /// either twice on one instance doubles it; xianxihouben and yicibenxi overwrite it.
        /// </summary>
        public double yuqushouyi = 0;
        public meiyueyihuan yuehuankuan;


        /// <summary>
        /// 利息计算器
        /// </summary>
        /// <param name="jine">投资金额</param>
        /// <param name="qixian">投资期限 单位月</param>
        /// <param name="nianlilv">年利率 单位百分比</param>
        /// <param name="qishiri">开始日期</param>
        public LiXiJiSuan(double jine,int nianlilv,int qixian,DateTime qishiri)
        {
            if (jine <= 0)
            {
                throw new Exception("金额必须大于0");
            }
            if (nianlilv <= 0)
            {
                throw new Exception("年化利率必须大于0");
            }
            if (qixian <= 0)
            {
                throw new Exception("期限必须大于0");
            }
            this._jine = jine;
            this._nianlilv = nianlilv;
            this._qixian = qixian;
            this._qishiri = qishiri;
            // Converts the annual percent to a monthly fraction: nianlilv 12 gives 12 / 12 / 100 =
            // 0.01. _xishu is (1 + rate) raised to the month count, for example 1.01^12 ≈
            // 1.126825.
            this._lilv = this._nianlilv * 1.0 / 12.0 / 100.0;
            this._xishu = Math.Pow(1.0 + this._lilv, this._qixian);
            
        }

        public LiXiJiSuan(double jine,int nianlilv, int qixian, ulong qishiri) : this(jine, nianlilv,qixian, DateTimeExtend.date(qishiri))
        {
           
        }

        public virtual void yuehuankuanfactory(string huankuanfangshi)
        {

        }

        /// <summary>
        /// 等额本息还款模式，每期通过yuehuankuan回调(期数,本期还款金额，本期本金,本期利息,还款日期)
        /// </summary>
        public void dengebenxi()
        {
            // The equal installment is P·r·F/(F−1) with F = _xishu, rounded to four decimals.
            // Example: 12000 at 0.01 over 12 months gives about 1066.1854.
            this._meiciyinghuan = Math.Round(_jine * _lilv * _xishu / (_xishu-1) , 4);
           
            for(int i = 1; i <= this._qixian; i++)
            {
                // The principal part of installment i grows geometrically as
                // P·r·(1+r)^(i−1)/(F−1). In the example, month 1 is about 946.1854, leaving
                // interest 120 = 12000 × 0.01.
                this._benjin = Math.Round(_jine * _lilv * Math.Pow(1 + _lilv, i - 1) / (_xishu-1),4);
                this.yuqushouyi += this._meiciyinghuan - this._benjin;
                yuehuankuan(i, this._meiciyinghuan, this._benjin, this._meiciyinghuan - _benjin, this._qishiri.AddMonths(i));
            }

        }

        /// <summary>
        /// 等额本金还款模式，每期通过yuehuankuan回调(期数,本期还款金额，本期本金,本期利息,还款日期)
        /// </summary>
        public void dengebenjin()
        {
            // Equal principal: each month repays P/n, which is not rounded here.
            this._benjin = this._jine / this._qixian;
            for (int i = 1; i <= this._qixian; i++)
            {
                //此时的本金和利息
                this._meiciyinghuan = Math.Round(this._jine / this._qixian + (this._jine - (i - 1) * this._benjin) * this._lilv, 4);
                // The payment is P/n plus interest on the balance left before this month, and the
                // interest is the payment minus that principal. Example: 12000 over 12 months at
                // 0.01 gives 1120 in month 1 and 1010 in month 12.
                this.yuqushouyi += this._meiciyinghuan - this._benjin;
                yuehuankuan(i, this._meiciyinghuan, this._benjin, this._meiciyinghuan-_benjin, this._qishiri.AddMonths(i));
            }

        }
        /// <summary>
        /// 先息后本还款模式，每期通过yuehuankuan回调(期数,本期还款金额，本期本金,本期利息,还款日期)
        /// </summary>
        public void xianxihouben()
        {
            this._meiciyinghuan = Math.Round(this._lilv * this._jine, 4);
            // Months 1 to n−1 pay interest only; with a one-month term this loop is skipped and
            // only the final call below runs.
            for (int i = 1; i < this._qixian; i++)
            {
                yuehuankuan(i, this._meiciyinghuan, 0, this._meiciyinghuan, this._qishiri.AddMonths(i));
            }
            this.yuqushouyi = this._meiciyinghuan * this._qixian;
            // The last month returns the whole principal plus that month's interest. Example:
            // 12000 at 0.01 for 12 months pays 120 each month and 12120 at the end, with
            // yuqushouyi 1440.
            yuehuankuan(this._qixian, this._jine + this._meiciyinghuan, this._jine, this._meiciyinghuan, this._qishiri.AddMonths(this._qixian));
        }
        /// <summary>
        /// 一次性还本付息还款模式，通过yuehuankuan回调(期数,本期还款金额，本期本金,本期利息,还款日期)
        /// </summary>
        public void yicibenxi()
        {
            // Simple interest over the whole term, not rounded: 12000 × 0.01 × 12 = 1440, paid
            // once with the principal as 13440 on the final date.
            this.yuqushouyi = this._meiciyinghuan = this._lilv * this._jine * this._qixian;
            yuehuankuan(1, this._jine + this._meiciyinghuan, this._jine, this._meiciyinghuan, this._qishiri.AddMonths(this._qixian));
        }
    }
}
